/*
 * Drives a goals panel through a SubmenuController. SetRequirements stores the ScoreRequirements
 * for the coming dive and calls Refresh, which writes the spin direction, turn count, labels,
 * score numbers and icons onto the board fields. Update shows or hides the panel every frame from
 * competition and launch state. Refresh reads both the stored requirements and
 * CompetitionSequenceBase.current, so it reflects whichever competition is current at the time of
 * the call. The icon, label and angle helpers test the requirement flags in the same priority
 * order.
 */
using UnityEngine;
using Loadouts;

/// <summary>
/// Goals Menu, handles selecting and displaying the competition
/// launching parameters -- Angle, Pts Needed and Dive type
/// </summary>
public class GoalsSubmenu : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake so other objects can reach the panel from their Start onward; a second instance
	/// would overwrite it.
	/// </summary>
	public static GoalsSubmenu main;
	public Transform angleIcon;
	public tk2dSprite diveTypeIcon;
	public Transform divePointsIconSmall, divePointsIconLarge;
	SubmenuController submenuController;
	/// <summary>
	/// Null until SetRequirements is first called, and Refresh returns early while it is null.
	/// </summary>
	ScoreRequirements requirements;
	/// <summary>
	/// Sprite indices for the spin direction icon, picked in Refresh by
	/// requirements.spinIsClockwise.
	/// </summary>
	int backwardFlipSpriteID, forwardFlipSpriteID = 29;
	public GameObject platformInfo;
	public tk2dTextMesh currentPlatform;
	

	/// <summary>
	/// Refresh writes through submenuController, which is fetched in Start, so this call relies on
	/// this object's Start having run.
	/// </summary>
	public void SetRequirements(ScoreRequirements aRequirements)
	{
		requirements = aRequirements;
		Refresh();
	}

	void Awake(){
		main = this;
	}

	void Start(){
		submenuController = GetComponent<SubmenuController>();
	}

	void Show(){
		submenuController.submenuActive = true;
	}

	void Hide(){
		submenuController.submenuActive = false;
	}

	/// <summary>
	/// The panel is shown only while a non-tutorial competition has started, the in-game menu is
	/// closed and the zombie exists. The zombie must also either be launchable or be dragged with
	/// no good launch velocity yet. Because &amp;&amp; binds tighter than ||, the dragging test is
	/// one branch of that inner choice.
	/// </summary>
	void Update(){
		if(CompetitionSequenceBase.current.hasCompetitionStarted && CompetitionSequenceBase.current.modeType != ModeType.Tutorial && !InGameMenuController.main.isMenuShowing && ZombieControl.main != null && (ZombieControl.main.canBeLaunched || ZombieControl.main.isDragging && !ZombieControl.main.goodLaunchVelocityExists)){
			Show();
		}else{
			Hide();
		}
	}

	/// <summary>
	/// Sets all items in the score submenu based on current main competition requirements
	/// </summary>
	void Refresh(){
		if (requirements == null) {
			return;
		}
		if(requirements.spinIsClockwise){
			submenuController.SetBoardSpriteIndex("Icon FW/BW", forwardFlipSpriteID);
		}else{
			submenuController.SetBoardSpriteIndex("Icon FW/BW", backwardFlipSpriteID);
		}
		submenuController.SetBoardFieldText("Text Angle", Utilities.TurnCounterString(requirements.spinRequired));	
		submenuController.SetBoardFieldText("DiveText", GetDiveText());
		submenuController.SetBoardFieldText("DivePointsText", GetDivePointsText());
		submenuController.SetBoardFieldText("TextPointsNum", Score.currentTotalScore, true);
		// A cumulative competition shows its overall score goal in place of the per-dive judge
		// points.
		if (CompetitionSequenceBase.current is CumulativeScoreCompetition) {
			CumulativeScoreCompetition competition = CompetitionSequenceBase.current as CumulativeScoreCompetition;
			submenuController.SetBoardFieldText("TextTotalPointsNum", competition.totalScoreGoal, true);
		}else{
			submenuController.SetBoardFieldText("TextDivePoints", requirements.requiredJudgePoints, true);
		}
		// A ladder shows fouls against total lives plus a platform counter; other modes show the
		// dive number against the platform count.
		if (CompetitionSequenceBase.current is LadderCompetition ) {
			LadderCompetition competition = CompetitionSequenceBase.current as LadderCompetition ;
			submenuController.SetBoardFieldText("TextDiveNum", competition.fouls, false);
			submenuController.SetBoardFieldText("TextTotalDivesNum", competition.totalLives, false);
			platformInfo.SetActiveRecursively(true);
			// The start position name becomes a rung number. "Platform N" maps to 2N−1 and
			// "Platform N/2" maps to 2N, so "Platform 3/2 (StartPosition)" gives "6 " plus the
			// count. A name that matches no check leaves the previous text unchanged.
			string platString = CompetitionSequenceBase.current.currentCompetitionPlatform.jumpFrom.ToString();
			string platCount = StartPositions.main.platformCount.ToString();
			// The competition named "Ladder.1" shows a fixed "8 " in place of the count from
			// StartPositions.
			if (CompetitionSequenceBase.current.name == "Ladder.1") {
				platCount = "8 ";
			}

			if (platString == "Platform 1 (StartPosition)") {
				currentPlatform.text = "1 " + platCount;
			}

			if (platString == "Platform 1/2 (StartPosition)") {
				currentPlatform.text = "2 " + platCount;
			}

			if (platString == "Platform 2 (StartPosition)") {
				currentPlatform.text = "3 " + platCount;
			}

			if (platString == "Platform 2/2 (StartPosition)") {
				currentPlatform.text = "4 " + platCount;
			}

			if (platString == "Platform 3 (StartPosition)") {
				currentPlatform.text = "5 " + platCount;
			}

			if (platString == "Platform 3/2 (StartPosition)") {
				currentPlatform.text = "6 " + platCount;
			}

			if (platString == "Platform 4 (StartPosition)") {
				currentPlatform.text = "7 " + platCount;
			}

			if (platString == "Platform 4/2 (StartPosition)") {
				currentPlatform.text = "8 " + platCount;
			}

			if (platString == "Platform 5 (StartPosition)") {
				currentPlatform.text = "9 " + platCount;
			}

			if (platString == "Platform 5/2 (StartPosition)") {
				currentPlatform.text = "10 " + platCount;
			}

			if (platString == "Platform 6 (StartPosition)") {
				currentPlatform.text = "11 " + platCount;
			}

			if (platString == "Platform 6/2 (StartPosition)") {
				currentPlatform.text = "12 " + platCount;
			}
				
			if (platString == "Platform 7 (StartPosition)") {
				currentPlatform.text = "13 " + platCount;
			}

			if (platString == "Platform 7/2 (StartPosition)") {
				currentPlatform.text = "14 " + platCount;
			}

			if (platString == "Platform 8 (StartPosition)") {
				currentPlatform.text = "15 " + platCount;
			}

			if (platString == "Platform 8/2 (StartPosition)") {
				currentPlatform.text = "16 " + platCount;
			}

			if (platString == "Platform 9 (StartPosition)") {
				currentPlatform.text = "17 " + platCount;
			}

			if (platString == "Platform 9/2 (StartPosition)") {
				currentPlatform.text = "18 " + platCount;
			}

			if (platString == "Platform 10 (StartPosition)") {
				currentPlatform.text = "19 " + platCount;
			}

			if (platString == "Platform 10/2 (StartPosition)") {
				currentPlatform.text = "20 " + platCount;
			}

			if (platString == "Platform 11 (StartPosition)") {
				currentPlatform.text = "21 " + platCount;
			}	
		}else{
			// currentStartIndex counts from zero, so index 0 is shown as dive 1.
			submenuController.SetBoardFieldText("TextDiveNum", CompetitionSequenceBase.current.currentStartIndex + 1, false);
			submenuController.SetBoardFieldText("TextTotalDivesNum", CompetitionSequenceBase.current.sequence.allPlatforms.Length, false);
			platformInfo.SetActiveRecursively(false);
		}
		angleIcon.gameObject.SetActiveRecursively(!HideAngleIcon());
		diveTypeIcon.spriteId = diveTypeIcon.collection.GetSpriteIdByName(GetModeIcon());
		
		// Only one of the two points icons is active at a time: the small one for Ladder and
		// Platform modes, the large one otherwise.
		if (UseLargePointsIcon()) {
			this.divePointsIconSmall.gameObject.SetActiveRecursively(false);
			this.divePointsIconLarge.gameObject.SetActiveRecursively(true);
		}else{
			this.divePointsIconSmall.gameObject.SetActiveRecursively(true);
			this.divePointsIconLarge.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// The checks run in priority order: smash, then belly flop, then head pop, then head first. A
	/// dive with several flags shows the first match. GetDivePointsText and HideAngleIcon use
	/// the same order, so the icon and label stay in step.
	/// </summary>
	string GetModeIcon(){
		if(requirements.requireSmashObjects)
			return "Button_boxes";
		if(requirements.bellyFlop)
			return "Button_bellyflop";
		if(requirements.requireHeadPopoff)
			return "Button_losthead";
		if(requirements.isHeader)
			return "Button_Headfirst";
		return "Button_feetfirst";
	}

	/// <summary>
	/// Ladder mode says "Fails:" because TextDiveNum holds the foul count in that mode.
	/// </summary>
	string GetDiveText(){
		if(CompetitionSequenceBase.current.modeType == ModeType.Ladder)
			return "Fails:";
		if(CompetitionSequenceBase.current.modeType == ModeType.Platform)
			return "Platform:";
		return "Dive:";
	}

	/// <summary>
	/// A belly flop label is built from landingAngleTargetRange; for example, a range of 45 gives
	/// "Dives over 45*".
	/// </summary>
	string GetDivePointsText(){
		if(requirements.requireSmashObjects)
			return "Smashed:";
		if(requirements.bellyFlop)
			return "Dives over " + requirements.landingAngleTargetRange + "*";
		if(requirements.requireHeadPopoff)
			return "Head Pops:";
		if(CompetitionSequenceBase.current.modeType == ModeType.Ladder)
			return "min.\npoints";
		if(CompetitionSequenceBase.current.modeType == ModeType.Platform)
			return "min.\npoints";
		return "Points:";
	}

	bool UseLargePointsIcon(){
		if(CompetitionSequenceBase.current.modeType == ModeType.Ladder)
			return false;
		if(CompetitionSequenceBase.current.modeType == ModeType.Platform)
			return false;
		return true;
	}

	/// <summary>
	/// The same three flags that pick special icons in GetModeIcon hide the angle, so only head
	/// first and feet first dives show it.
	/// </summary>
	bool HideAngleIcon(){
		if(requirements.requireSmashObjects)
			return true;
		if(requirements.bellyFlop)
			return true;
		if(requirements.requireHeadPopoff)
			return true;
		return false;
	}
}
