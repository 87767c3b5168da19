/*
 * The competition runs as a coroutine over the base class's platform list and yields to menu and
 * dialog coroutines between steps. Bribe callbacks, triggered from the menus while the coroutine
 * waits, change maxAttempts and currentStartIndex. The loops read both of these on their next
 * pass. The needle methods report the current platform's required points and the last jump's judge
 * score. When the run ends, hasBeenCompleted is set, which the owning collection reads to advance
 * or lock.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using System.Collections;

/// <summary>
/// Runs the platforms in order with limited attempts per platform, adding the raw score of every
/// passed jump, and ends on the victory board once the last platform is passed.
/// </summary>
public class StandardCompetition : CompetitionSequenceBase {

    #region Initialization

    /// <summary>
    /// This is reloaded from each platform's own limit. BribeForExtraAttempt raises it for the
    /// current platform only.
    /// </summary>
    private int maxAttempts;
    /// <summary>
    /// Sum of rawScore from passed jumps only. It is shown on the game over and victory menus and
    /// returned by GetCurrentScore.
    /// </summary>
    private int runningScore;
    
    public string myTitle = "Default";
    public int maxAttemptsDefault = 3;
       
    public override string GetCompetitionDisplayTitle() {
        return myTitle;
    }

    #endregion

    #region Gameplay
    public override IEnumerator RunCompetitionSequence() {
        Debug.Log("Beginning Competition Sequence '"+gameObject.name+"'");
        // Both values are reset so that a replayed sequence starts from the first platform with no
        // score.
        runningScore = 0; 
        currentStartIndex = 0;
        while (currentStartIndex < sequence.allPlatforms.Length) {
            CompetitionPlatform thisPlatform = sequence.allPlatforms[currentStartIndex];
            int attempt = 0;
            maxAttempts = thisPlatform.maxAttempts;
            bool retryingJump = true;
            // This is cleared after a crash, so the crash dialog replaces the info menu on the
            // next try.
            bool showInfoMenuNextTry = true;
            Wind.main.Set(thisPlatform.minWind, thisPlatform.maxWind);
            // The loop moves by currentStartIndex, so the start position follows a skip bribe.
            StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
            
            yield return StartCoroutine(RunStoryAction(thisPlatform.actionsBeforeJump));
            
            
            // The bribe count is reset once per platform, not once per attempt.
            CompetitionSequenceBase.current.timesBribedThisJump = 0;
            while (retryingJump == true) {
                // BribeToSkipLevel can move currentStartIndex while the menu waits; the outer loop
                // then sets up that platform with its own attempts, wind and actions.
                if (thisPlatform != sequence.allPlatforms[currentStartIndex]) {
                    break;
                }
                AddDialogTextsFromPreviousJumpResults();
                if (showInfoMenuNextTry) {
                    // The info menu shows the try as 1-based. For example, after two failures with
                    // three allowed, it shows attempt 3 of 3.
                    yield return (StartCoroutine(InGameMenuController.main.InfoMenu(thisPlatform.jumpFrom, thisPlatform.requirements, attempt+1, maxAttempts, true)));
                }
                showInfoMenuNextTry = true;
                InGameMenuController.main.ExitMenu();
                BeginJump(thisPlatform.requirements);
                yield return new WaitForSeconds(0.2f);
                Dialog.AddStringsToDialogPool(thisPlatform.randomDialogStrings);
                Dialog.AddStringsToDialogPool(thisPlatform.jumpFrom.dialogTexts);
                yield return StartCoroutine(Dialog.ShowRandomDialogFromPool());
                yield return new WaitForSeconds(0.2f);
                // currentResult and lastJumpScoreData are read only after this wait and EndJump,
                // so they describe the jump that just ended.
                yield return StartCoroutine(WaitForJumpToEnd());
                EndJump();
                if (currentResult == JumpResult.JumpPassed) {
                    yield return (StartCoroutine(InGameMenuController.main.ScoreBoard(lastJumpScoreData)));
                    retryingJump = false;
                    // Passing ends the retry loop for this platform and adds its raw score.
                    runningScore += lastJumpScoreData.rawScore;
                } else {
                    // A trick failure still shows the scores; a collision failure shows the crash
                    // dialog instead. Any other failed result only counts as an attempt.
                    if (currentResult == JumpResult.JumpFailedByTrick) {
                        yield return (StartCoroutine(InGameMenuController.main.ScoreBoard(lastJumpScoreData)));
                        yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByTrick));
                    } else if (currentResult == JumpResult.JumpFailedByCollision) {
                        yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterFailingByCollision));
                        yield return StartCoroutine(Dialog.main.CrashDialog());
                        showInfoMenuNextTry = false;
                    }
                    
                    retryingJump = true;
                    attempt++;
                    // Example: with 3 attempts allowed, the third failure brings up the game over
                    // menu. An extra-attempt bribe then raises the limit to 4. After the play
                    // button the loop tries again without resetting attempt, so each later failure
                    // reaches this menu again.
                    if (attempt >= maxAttempts) {
                        InGameMenuController.main.GameOverMenu(runningScore);
                        yield return StartCoroutine(InGameMenuController.main.WaitForPlayButton());
                    }
                }
                // After each try the diver is reset at the current platform, which may have moved
                // because of a skip bribe.
                StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
                SpotlightCircle.FreeSpotlight();
                // Waits one frame before the next try.
                yield return 0;
                
            }
            // A skipped platform is not passed: the next one starts from the top of the loop.
            if (retryingJump) {
                continue;
            }
            yield return StartCoroutine(RunStoryAction(thisPlatform.actionsAfterPassing));
            // The index is clamped to the last platform, so the loop stops there without moving it on.
            if (currentStartIndex >= sequence.allPlatforms.Length - 1) {
                break;
            }
            currentStartIndex++;
        }
        InGameMenuController.main.VictoryMenu(runningScore);
        // The flag is set before the postgame panel, so the collection sees this sequence as
        // completed.
        hasBeenCompleted = true;
        yield return StartCoroutine(InGameMenuController.main.WaitForPlayButton());
        NewMenuController.DisplayPostgamePanelFromOtherScene(this, true, sequence.allPlatforms.Length, biscuitsRunningTotal, biscuitRewardAfterPassing, 0);
    }
    #endregion
    
    #region Score
    public override int GetCurrentScore() {
        return runningScore;
    }
    #endregion
    
    #region Menu
    
    #region Info
    public override void SetCompetitionSpecificInfoFields(SubmenuController forInfoBoard, ScoreRequirements forRequirements) {
    }
    #endregion
    
    #region Score
    public override void SetCompetitionSpecificScoreFields(SubmenuController forScoreBoard, ScoreData revealingScore, int judgeIndex){
    }
    #endregion
    
    #region Victory
    public override void SetCompetitionSpecificVictoryFields(SubmenuController forVictoryBoard) {
         
    }
    #endregion
    
    #region PostGame
    public override void SetPostgameRightSideFields(SubmenuController rightSide) {
    }
    #endregion
    
    #region PreGame
    public override void SetPregameRightSideFields(SubmenuController rightSide) {
    }
    #endregion

    #endregion
    
    #region Bribes
    
    public override BribeOption[] GetBribeOptions() {
        // The skip bribe is offered only before the last platform, which keeps BribeToSkipLevel's
        // increment inside the array. The skip cost rises with the index: 200 at index 0, 500 at
        // index 2.
        if (CompetitionSequenceBase.current.currentStartIndex < sequence.allPlatforms.Length - 1) {
            return new BribeOption[]{
            new BribeOption("Judges, let's make a deal!\nChew those biscuits while I\njump one more time.", "Alright, you can try \none more time.\n\n- The Judges", 
                    CompetitionSequenceBase.current.CalculateCurrentBribeCost(),
                    null,
                    new BribeOption.NormalFunction(BribeForExtraAttempt)
                ),
            new BribeOption("Judges, I have an offer!\nHere's a proper brain snack\nif I can skip this platform.", "Alright, you can skip \nthis platform.\n\n- The Judges", 
                    200 + (CompetitionSequenceBase.current.currentStartIndex)*150,
                    null,
                    new BribeOption.NormalFunction(BribeToSkipLevel)
                )
        };
        } else {
            return new BribeOption[]{
            new BribeOption("Judges, let's make a deal!\nChew those biscuits while I\njump one more time.", "Alright, you can try \none more time.\n\n- The Judges", 
                    CompetitionSequenceBase.current.CalculateCurrentBribeCost(),
                    null,
                    new BribeOption.NormalFunction(BribeForExtraAttempt)
                )};
        }
    }
    public void BribeToSkipLevel(bool freeBribe) {
        // Moves the start index, which the loop checks on the next try, and the reset position.
        currentStartIndex++;
        StartPositions.main.ResetZombie(sequence.allPlatforms[currentStartIndex].jumpFrom);
        InGameMenuController.main.previousJumpWasBribed = true;
        Dialog.AddStringsToDialogPool(new string[]{"Was Bribed to skip: On to the next platform!"});
        // The play button is looked up by its object name and reactivated so that the waiting menu
        // can continue.
        GameObject playButton = GameObject.Find ("Play (play)");
        playButton.SetActiveRecursively(true);
        playButton.SendMessage("SetMenuActive",true);
        Debug.Log("Bribe button pressed");
    }
    
    public override void BribeForExtraAttempt(bool freeBribe) {
        // Raising the limit lets the current platform's retry loop allow one more try before game
        // over.
        maxAttempts ++;
        InGameMenuController.main.previousJumpWasBribed = true;
        GameObject playButton = GameObject.Find ("Play (play)");
        playButton.SetActiveRecursively(true);
        playButton.SendMessage("SetMenuActive",true);
        Debug.Log("Bribe button pressed");
    }
    #endregion
    
    public override void CompetitionEnded() {
    }
    
    #region UpCounter
    
    // The needle shows the dive's judge points out of 30 against the platform's required points.
    public override float GetNeedlePass() {
        // Example: 18 required judge points puts the pass mark at 0.6 of the needle range.
        return (float)sequence.allPlatforms[currentStartIndex].requirements.requiredJudgePoints / 30f;
    }
    public override int GetNeedleMax() {
        return 30;
    }
    public override int GetNeedleCurrent() {
        // This is the total judge score of the last jump, on the same 0 to 30 scale as
        // GetNeedleMax.
        return lastJumpScoreData.totalJudgeScore;
    }
    #endregion
}
