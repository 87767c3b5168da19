/*
 * Shows a live spin readout for the current jump. Before launch it displays the required spin;
 * afterwards it compares ZombieControl's net rotation with ScoreRequirements, setting a direction
 * icon, text and colour. Whenever the text changes, the meter and its text pop from an enlarged
 * scale back to normal over animationDuration.
 */
using UnityEngine;

public class LiveSpinMeter : MonoBehaviour 
{	
	#region Static Accessor
	/// <summary>
	/// The field set in Awake is used when present; otherwise the first LiveSpinMeter in the scene
	/// is found and cached.
	/// </summary>
	public static LiveSpinMeter main
	{	
		get{
			if(!_main)
			{
				_main = FindObjectOfType(typeof(LiveSpinMeter)) as LiveSpinMeter;
			}
			
			return _main;
		}
	}
	
	private static LiveSpinMeter _main;
	#endregion
	
	public ScoreRequirements displayingRequirements;
	public SubmenuController mySubmenuController;
	public int forwardFlipSpriteID = 29;
	public int backwardFlipSpriteID = 0;
    public int wrongWaySpriteID = 10;

    public tk2dSprite iconFWBW;
    public tk2dTextMesh turnText;
	
	public float animationDuration = 0.5f;
	
	public float scaleMultiplier = 2f;
	public float scaleMultiplierForText = 4f;
	
	public Color neutralColor = Color.white;
	public Color badColor = Color.red;
	public Color mediumColor = Color.yellow;
	public Color successColor = Color.green;
    public Color hiddenColor = new Color(0f,0f,0f,0f);
	
	#region Update Stuff
	private string previousValue;
	private Vector3 initialScale;
	private Vector3 initialScaleForText;
	private float valueChangedAt;
	#endregion
	
	#region Unity Events
	void Awake()
	{
		_main = this;
	}
	
	// Use this for initialization
	void Start () {
		initialScale = transform.localScale;
		initialScaleForText = turnText.transform.localScale;	
	}
	
	// Update is called once per frame
	void Update () 
	{	
        // Net rotation is clockwise minus counterclockwise, so a positive value means clockwise.
        // Before launch the required amount is shown instead.
        float combinedRotation = 0;
		if(ZombieControl.main.canBeLaunched)
		{
			combinedRotation = displayingRequirements.spinRequired;
		}
		else
		{
            combinedRotation = ZombieControl.main.totalClockwiseRotation - ZombieControl.main.totalCounterclockwiseRotation;
		}

        this.iconFWBW.gameObject.active = true;
        // A zero requirement leaves the icon's current sprite unchanged.
        if (displayingRequirements.spinRequired == 0)
        {
        }
        else if (displayingRequirements.spinIsClockwise)
        {
		    iconFWBW.spriteId = this.forwardFlipSpriteID;
        }
        else
        {
            iconFWBW.spriteId = this.backwardFlipSpriteID;
        }
		if(ZombieControl.main.canBeLaunched)
        {
            this.turnText.color = this.neutralColor;
            this.turnText.text = Utilities.TurnCounterString(combinedRotation);
        }
        else
        {
            // A zero requirement treated as a minimum means any spin is acceptable, so both the
            // text and the icon are hidden.
            if (displayingRequirements.spinRequired == 0 && displayingRequirements.treatRequiredSpinAsMinimum)
            {
                this.turnText.text = string.Empty;
                this.iconFWBW.gameObject.active = false;
            }
            else
            {
				// When no spin is required, net rotation beyond 90 in either direction triggers
				// the warning.
				if(displayingRequirements.spinRequired == 0
				    && (combinedRotation < -90 || combinedRotation > 90))
				{
                    this.turnText.text = "Don't\nspin!";
		            this.turnText.color = badColor;
					this.iconFWBW.gameObject.active = true;
			        iconFWBW.spriteId = this.wrongWaySpriteID;
				}
				else if((combinedRotation < -90 && displayingRequirements.spinIsClockwise)
                    || (combinedRotation > 90 && !displayingRequirements.spinIsClockwise))
		        {
					this.turnText.text = "Flip";
					this.iconFWBW.gameObject.active = true;
					iconFWBW.spriteId = this.wrongWaySpriteID;
		            this.turnText.color = badColor;
		        }
		        else
		        {
                    // Example with 360 required. At 330 the difference is -30, which is success in
                    // both modes. At 480 it is 120: success as a minimum, but red when the amount
                    // must be matched. At 200 it is -160, which is yellow in both modes.
                    float differenceFromRequired = Mathf.Abs(combinedRotation) - displayingRequirements.spinRequired;
                    if (displayingRequirements.treatRequiredSpinAsMinimum)
                    {
                        if (differenceFromRequired > -45)
                        {
                            this.turnText.color = this.successColor;
                        }
                        else
                        {
                            this.turnText.color = this.mediumColor;
                        }
                    }
                    else
                    {
                        if(Mathf.Abs(differenceFromRequired) < 90)
                        {
                            this.turnText.color = this.successColor;
                        }
                        else if(Mathf.Abs(combinedRotation) > displayingRequirements.spinRequired)
                        {
                            this.turnText.color = this.badColor;
                        }
                        else
                        {
                            this.turnText.color = this.mediumColor;
                        }
                    }

                    this.turnText.text = Utilities.TurnCounterString(combinedRotation);
		        }
            }
        }

        // Any text change restarts the pop animation from this frame.
        if (this.turnText.text != this.previousValue)
        {
            this.valueChangedAt = Time.time;
        }

        float timeUsed = Time.time - this.valueChangedAt;

        // With the defaults, the meter eases from 2x and the text from 4x back to their initial
        // scales over 0.5 s. At 0.25 s the lerp factor is 0.5.
        if (timeUsed < this.animationDuration)
        {
            this.transform.localScale = Utilities.LerpWithType(LerpType.Berp, this.initialScale * this.scaleMultiplier,
                this.initialScale, timeUsed / this.animationDuration);

            this.turnText.transform.localScale = Utilities.LerpWithType(LerpType.Berp, this.initialScaleForText * this.scaleMultiplierForText,
                this.initialScaleForText, timeUsed / this.animationDuration);
        }
        else
        {
            this.transform.localScale = this.initialScale;
            this.turnText.transform.localScale = this.initialScaleForText;
        }

        this.previousValue = this.turnText.text;
	}
	#endregion
}
