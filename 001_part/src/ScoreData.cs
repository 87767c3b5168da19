using UnityEngine;

[System.Serializable]
public class ScoreData
{

	//Judge points are the points scored on a scale from 0-10 that the DMV officers use
	private int m_totalJudgeScore;

	private int[] m_judges;

	public bool isFriendMode = false;
	public bool didBeatJumpScore = false;
	public bool didntBeatJumpScore = false;
	public int scoreImprovedBy;
	public bool showBribeButton = false;

	//Jump height stuff
	public int jumpHeightIndex;
	public float jumpHeight;

	//These variables are all for the final data
	public float CWAngleDegreesTurned;
	public float CCWAngleDegreesTurned;
	public float angleEntered;
	public bool wasContractedAtLanding;
	public bool wasHeaderAtLanding;
	public bool wasBellyFlopAtLanding;
	public bool didLandInOil=false;
	public int objectsSmashed;
	public bool headDidPopOff;

	public ScoreRequirements myRequirements;
	private ScoreData(){}
	public ScoreData(ZombieControl zc, ScoreRequirements levelReqs, bool landedInOil=true)
	{
		CCWAngleDegreesTurned = zc.totalCounterclockwiseRotation;
		CWAngleDegreesTurned = zc.totalClockwiseRotation;
		wasHeaderAtLanding = zc.didLandHeadFirst;
		didLandInOil = landedInOil;
		myRequirements = levelReqs;
		angleEntered = zc.CalculateLandingAngle();
		wasContractedAtLanding = zc.isContracted;
		objectsSmashed = zc.smashedObjectsCount;
		headDidPopOff = !zc.IsHeadAttached();

		// Fraction of this level's possible raw points earned; e.g. 6000 of 10000 gives 0.6. A
		// level with zero potential points divides by zero here.
		float pointProportion = ((float)rawScore)/((float)myRequirements.totalPotentialPoints);
		
		// Maps the fraction onto the judge range; with a 3 to 30 range, 0.6 gives
		// Lerp(3,30,0.6)=19.2, rounded to 19.
		int points = Mathf.RoundToInt(Mathf.Lerp((float)Score.main.minJudgeScore, (float)Score.main.maxJudgeScore, pointProportion));

		jumpHeightIndex = CompetitionSequenceBase.current.currentStartIndex;

		jumpHeight = CompetitionSequenceBase.current.currentStartPos.myHeight;

		//Held up jumps are at least a 1
		if(!DidMeetAngleRequirements())
			points = Mathf.Clamp(points-1, Score.main.minJudgeScore, Score.main.maxJudgeScore);

		// Three judges always share the total, so each averages a third of it.
		SetJudgeRating(points, 3);
	}

	public int totalJudgeScore
	{
		set{m_totalJudgeScore=value;}
		get{return m_totalJudgeScore;}
	}
	/// <summary>
	/// Determines whether or not the jump was successful based on the score in this data and the
	/// input score requirements
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance was jump passed; otherwise, <c>false</c>.
	/// </returns>
	public bool WasJumpPassed()
	{
		// Judge points alone decide a pass unless the level requires smashing objects or a head
		// pop-off.
		bool passed = totalJudgeScore >= myRequirements.requiredJudgePoints;

		// A required extra counts only if it was both achieved and the jump ended in the oil; the
		// four checks below cover each combination.
		if(!DidMeetExtraRequirements() && myRequirements.requireSmashObjects)
		{
			passed = false;
		}
		if(DidMeetExtraRequirements() && myRequirements.requireSmashObjects && !didLandInOil)
		{
			passed = false;
		}
		if(!DidMeetExtraRequirements() && myRequirements.requireHeadPopoff)
		{
			passed = false;
		}
		if(DidMeetExtraRequirements() && myRequirements.requireHeadPopoff && !didLandInOil)
		{
			passed = false;
		}
		return passed;
	}

	//Get the raw score that follows the general scale very loosely
	public int rawScore
	{
		get
		{
			return rawScoreFromScalingAngle+rawScoreFromTargetedAngle+rawScoreFromSomersaults+rawScoreFromObjectsSmashed+rawScoreFromHeadPopoff;
		}
	}
	public int rawScoreFromScalingAngle
	{
		get
		{
			if(!didLandInOil)
				return 0;
			
			//NEW RULE-ONLY HEADERS USE THE LANDING ANGLE SCORE
			float score = (1f-angleEntered/90f)*((float)myRequirements.landingAngleScalingPointValue);

			// Outside practice and exact-spin levels, landing the wrong end first forfeits all
			// angle points.
			if(!myRequirements.treatRequiredSpinAsMinimum && myRequirements.isHeader != wasHeaderAtLanding && CompetitionSequenceBase.current.modeType!=CompetitionMode.Practice)//If you aren't supposed to land header first, you don't get any points from this
				score = 0;

			return Mathf.RoundToInt(score);
		}
	}
	public int rawScoreFromTargetedAngle
	{
		get
		{
			if(!didLandInOil || myRequirements.landingAngleTargetRangePointValue<=0)
				return 0;
			if(CompetitionSequenceBase.current.modeType==CompetitionMode.Practice)
			{
				return myRequirements.landingAngleTargetRangePointValue;
			}
			// Normal levels need the angle at or below the target; belly-flop levels need it at or
			// above.
			if((!myRequirements.bellyFlop && angleEntered<=myRequirements.landingAngleTargetRange) || (myRequirements.bellyFlop && angleEntered >=myRequirements.landingAngleTargetRange))//let a value outside of zero-180 into this function and it will break
			{
				return myRequirements.landingAngleTargetRangePointValue;
			}
			else
			{
				return 0;
			}
		}
	}
	public int rawScoreFromSomersaults
	{
		get
		{
			if(!didLandInOil)
				return 0;

			return (DidMeetSomersaultRequirements())? myRequirements.spinTrickPointValue : 0;
		}
	}
	public int rawScoreFromObjectsSmashed
	{
		get
		{
			// Smashed objects only add raw score in cumulative object-smash competitions, one
			// point per object.
			if(CompetitionSequenceBase.current is CumulativeScoreCompetition)
			{
				CumulativeScoreCompetition cc = (CumulativeScoreCompetition)CompetitionSequenceBase.current;
				if(cc.cumulativeType == CumulativeType.ObjectSmash)
				{
					return objectsSmashed;
				}
			}
			return 0;
		}
	}
	public int rawScoreFromHeadPopoff
	{
		get
		{
			if(!didLandInOil)
				return 0;
			return (headDidPopOff)? myRequirements.headPopoffPointValue : 0;
		}
	}
	public int GetPartialJudgeScore(int judgeIndex)
	{
		// Clamped so that asking for more judges than exist sums all of them, without going out of
		// bounds.
		judgeIndex = Mathf.Min(judgeIndex, m_judges.Length);
		int score = 0;
		for(int i=0;i<judgeIndex;i++)
		{
			score+=m_judges[i];
		}
		return score;
	}
	public bool DidMeetSomersaultRequirements()
	{
		if(myRequirements.treatRequiredSpinAsMinimum)
		{
			// Minimum mode accepts either direction, as long as the turn is within the leeway of
			// the requirement.
			return(CWAngleDegreesTurned > myRequirements.spinRequired-ScoreRequirements.spinningLeeway ||
				CCWAngleDegreesTurned > myRequirements.spinRequired-ScoreRequirements.spinningLeeway);
		}
		
		// Clockwise minus counter-clockwise, so opposite spins cancel. With 180 required and a 90
		// leeway, a net turn of 90 to 270 passes.
		float netAngle = CWAngleDegreesTurned-CCWAngleDegreesTurned;
		if(myRequirements.spinIsClockwise)
		{
			return(netAngle >= myRequirements.spinRequired-ScoreRequirements.spinningLeeway &&
				netAngle <= myRequirements.spinRequired+ScoreRequirements.spinningLeeway);
		}
		else
		{
			return(-netAngle >= myRequirements.spinRequired-ScoreRequirements.spinningLeeway &&
				-netAngle <= myRequirements.spinRequired+ScoreRequirements.spinningLeeway);
		}
	}
	public bool DidMeetAngleRequirements()
	{
		if(myRequirements.requireTargetedLandingAngle)
		{
			if(!myRequirements.bellyFlop)
				return angleEntered<=myRequirements.landingAngleTargetRange && didLandInOil;
			else
				return angleEntered>=myRequirements.landingAngleTargetRange && didLandInOil;
		}
		else
		{
			// The wrong landing end fails the angle check and also queues a hint dialog, except on
			// the Kiddie level.
			if(!myRequirements.treatRequiredSpinAsMinimum && wasHeaderAtLanding!=myRequirements.isHeader)//For competitions where you can still win even if you don't follow the spin angle (like cannonballer)
			{
				InGameMenuController.main.previousJumpFailedByDirection = true;
				if(Application.loadedLevelName.CompareTo("Kiddie")!=0)
					Dialog.AddStringsToDialogPool(new string[]{"I should try landing \n"+((Score.main.levelReqs.isHeader)?"headfirst":"feetfirst")+" this time."});				
				return false;
			}

			//assume every other point was earned, then calculate the largest landing angle that still qualifies
			float biggestPossibleAngleCap = myRequirements.totalPotentialPoints-myRequirements.landingAngleScalingPointValue;
			float biggestPossibleScore = myRequirements.totalPotentialPoints;
			// Worked example: total 10000 with 5000 for angle leaves a cap of 5000. A required
			// 7000 gives (7000-5000)/5000 = 0.4, and Lerp(90,0,0.4) gives an allowed angle of 54
			// degrees.
			float additionalAngleCapProportion = ((float)myRequirements.requiredRawScore-biggestPossibleAngleCap)/(biggestPossibleScore-biggestPossibleAngleCap);
			float actualAngleCap = Mathf.Lerp(90, 0, additionalAngleCapProportion);

			return angleEntered <= actualAngleCap;
		}
	}
	public bool DidMeetExtraRequirements()
	{
		if(myRequirements.requireHeadPopoff)
		{
			return headDidPopOff;
		}
		else
			return objectsSmashed>=myRequirements.minimumObjectsGettingSmashed && objectsSmashed>0;
	}

	public int[] judges
	{
		get{return m_judges;}
	}
	public void SetJudgeRating(int totalJudgePoints, int judgeCount)
	{
		m_totalJudgeScore = totalJudgePoints;
		m_judges = new int[judgeCount];
		int runningTotal = 0;
		for(int i=0;i<judgeCount;i++)
		{
			// Each judge starts one below an even share, so the remainder is handed out at random.
			// With 19 points, each starts at 5 and 4 points remain to be spread.
			m_judges[i] = Mathf.Max((totalJudgePoints/judgeCount)-1, 0);
			runningTotal+=judges[i];
		}
		int pointsLeftToFlush = totalJudgePoints-runningTotal;
		int numLoops = 0;
		while(pointsLeftToFlush>0)
		{
			for(int i=0;i<m_judges.Length;i++)
			{
				// Each judge tops out at 10, so totals above 30 cannot all be placed.
				if(m_judges[i]<10 && Random.value>0.5f)
				{
					m_judges[i]++;
					pointsLeftToFlush--;
				}
				if(pointsLeftToFlush<=0)
					break;
			}
			numLoops++;
			// Stops the loop if all judges are full, or if the random draws keep failing.
			if(numLoops>100)
			{
				Debug.LogWarning("Error: judges are all 10, can't add any more!");
				break;
			}
		}
	}
	
	public override string ToString ()
	{
		if(m_judges == null || m_judges.Length==0)
			return "No score data";

		string s=string.Empty;
		for(int i=0;i<m_judges.Length-1;i++)
		{
			s+=m_judges[i]+",";
		}
		s+=m_judges[m_judges.Length-1];
		return s;
	}

	public string ToFileString()
	{
		// Only the raw score, height index and height are saved; the judges are not. The height
		// is written with a dot on every device locale, so the comma stays the only separator.
		return ""+rawScore+","+jumpHeightIndex+","+jumpHeight.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
	public static ScoreData FromFileString(string str)
	{
		if(str=="NO_DATA")
			return null;
		string[] tokens = str.Split(new char[]{','});
		ScoreData retVal = new ScoreData();
		// The raw score in the first token is skipped on load, because rawScore is computed and
		// cannot be set.
		if(tokens.Length>=3)
		{
			retVal.jumpHeightIndex = int.Parse(tokens[1]);
			retVal.jumpHeight = float.Parse(tokens[2], System.Globalization.CultureInfo.InvariantCulture);
		}
		return retVal;
	}
}
