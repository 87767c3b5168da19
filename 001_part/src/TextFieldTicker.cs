/*
 * Counts a text mesh's displayed number toward targetValue by a step each frame and shows it with
 * digit grouping plus the suffix. A sound loops while the number changes, and an ending sound
 * plays when it stops. Setting targetValue is the only input; Update moves currentValue and
 * rewrites the text every frame.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class TextFieldTicker : MonoBehaviour 
{
	// alter this value if you want it to count up by more per frame
	public	int	changePerFrame = 200;
	public	int	hugeChangePerFrame = 1000;
	
	private	int	_targetValue;
	public int targetValue
	{
		set {
			
			if(isDebugging)
			{

			}
			
			// The first assignment snaps currentValue to the value, so a newly shown field starts
			// there instead of counting up from zero.
			if(!initializedValue)
			{
				currentValue = value;
				initializedValue = true;
			}
			_targetValue	=	value;
		}
		get { return _targetValue; }
	}
	
	public int	currentValue;
	
	public	string	suffix	=	string.Empty;
	
	private	string	previousText;
	
	public	bool	isDebugging;
	
	private	bool	initializedValue;
	
	private	tk2dTextMesh	textMesh;
	public	AudioClip	repeatingSoundOnChange;
	public	AudioClip	endingSoundOnChange;
	
	private	bool	wasChangingLastFrame;
	
	private void Start()
	{
		if(repeatingSoundOnChange||endingSoundOnChange)
		{
			gameObject.AddComponent<AudioSource>();
			audio.playOnAwake = false;
		}
	}
	
	private void Update()
	{
		int	originalValue	=	currentValue;
		// If we're in the reasonable range, use the per-frame jump
		if(currentValue - targetValue>int.MinValue&&currentValue - targetValue<int.MaxValue)
		{
			// The step size depends on the gap: with the defaults, a gap of 5000 steps by 1000 per
			// frame until it is 1000 or less, and then by 200.
			if(Mathf.Abs(currentValue - targetValue) > hugeChangePerFrame)
			{
				currentValue	=	Utilities.MoveTowards(currentValue, targetValue, hugeChangePerFrame);
			}
			
			else
			{
				currentValue	=	Utilities.MoveTowards(currentValue, targetValue, changePerFrame);
			}
		}
		
		// otherwise use the huge jump
		else
		{
			currentValue	=	Utilities.MoveTowards(currentValue, targetValue, hugeChangePerFrame);
		}
		
		if(audio)
		{
			// wasChangingLastFrame turns the sounds into edge events: the ending clip plays once
			// on the frame the value stops, and the looping clip starts on the frame it begins
			// moving.
			if(endingSoundOnChange&&currentValue==originalValue&&wasChangingLastFrame)
			{
				audio.Stop();
				audio.clip	=	endingSoundOnChange;
				audio.loop	=	false;
				audio.Play();
			}

			if(currentValue!=originalValue&&!wasChangingLastFrame)
			{
				audio.Stop();
				if(repeatingSoundOnChange)
				{
					audio.clip	=	repeatingSoundOnChange;
					audio.loop	=	true;
					audio.Play();
				}
			}
		}
		wasChangingLastFrame	=	!(currentValue==originalValue);
		
		string	newText	=	currentValue.ToString("#,##0");

		if(textMesh == null)
		{
			textMesh = GetComponent<tk2dTextMesh>();
		}
		
		textMesh.text	=	newText+suffix;
		previousText	=	newText+suffix;
	}
}
