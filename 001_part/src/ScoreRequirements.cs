using UnityEngine;

[System.Serializable]
public class ScoreRequirements
{
	public int requiredJudgePoints;
	public int recommendedJudgePoints=15;

	//If you want any amount that zero degrees off of a multiple of 360, you use treatRequiredSpinAsMinimum to see if equals spinRequired or simply exceeds it
	public bool spinIsClockwise;
	public int spinTrickPointValue=5000;
	public float spinRequired=180;
	public bool treatRequiredSpinAsMinimum;
	public bool requireBeingStraightened=true;
	public int landingAngleScalingPointValue=5000;
	public int landingAngleTargetRangePointValue=0;//the above 5000 will now be lost if you don't entirely make the landing angle target, you can also then still get points for smashing things and popoffs
	public float landingAngleTargetRange=25;
	public bool bellyFlop;
	public int smashObjectsPointValue;
	public int minimumObjectsGettingSmashed=3;
	public bool objectsSmashedEqualsPointValue;
	public int headPopoffPointValue=0;
	public int requiredRawScore
	{
		get{
			// Scales judge points, out of 30, to raw points; e.g. 15/30 of 10000 gives 5000.
			return Mathf.RoundToInt(requiredJudgePoints/30f*totalPotentialPoints);
		}
	}
	public int recommededRawScore
	{
		get{
			return Mathf.RoundToInt(recommendedJudgePoints/30f*totalPotentialPoints);
		}
	}
	public int totalPotentialPoints
	{
		get
		{
			return spinTrickPointValue+landingAngleScalingPointValue+smashObjectsPointValue+landingAngleTargetRangePointValue + headPopoffPointValue;
		}
	}
	public bool requireSpinTrick
	{
		get{return spinTrickPointValue>0;}
	}
	public float requiredCWLevel
	{
		// Only one spin direction is stored; the direction that is not active reads as 0.
		get{if(!spinIsClockwise)return 0;return spinRequired;}
		set
		{
			// Setting 0 on the inactive direction does nothing, so it cannot wipe the active
			// requirement.
			if(value==0)
			{
				if(spinIsClockwise)
					spinRequired=0;
			}
			else
			{
				spinIsClockwise=true;
				spinRequired=value;
			}
		}
	}
	public float requiredCCWLevel
	{
		get{if(spinIsClockwise)return 0;return spinRequired;}
		set
		{
			if(value==0)
			{
				if(!spinIsClockwise)
					spinRequired=0;
			}
			else
			{
				spinIsClockwise=false;
				spinRequired=value;
			}
		}
	}
	public static float spinningLeeway
	{
		get{return 90;}
	}
	public bool isHeader
	{
		get
		{
			// A header is a spin landing between 90 and 270 degrees modulo 360; e.g. 540 gives
			// 180, so it is a header.
			float mySpin = spinRequired%360;
			return(mySpin>90 && mySpin < 270);
		}
	}
	public bool requireLandingAngle
	{
		get{return landingAngleScalingPointValue>0;}
	}
	public bool requireTargetedLandingAngle
	{
		get{return landingAngleTargetRangePointValue>0;}
	}
	public bool requireSmashObjects
	{
		get{return smashObjectsPointValue>0;}
	}
	public bool requireHeadPopoff
	{
		get{return headPopoffPointValue>0;}
	}
}
