/*
 * Keeps one mode's group of competition sequences and the player's saved progress through it in
 * PlayerPrefs, under keys built from myDictString. Static helpers search the loaded scene for
 * collections and decide which mode comes next from the last passed progression sequence.
 * sequenceIndex stores the position and current reads it. IsAvailable may move that position past
 * completed sequences. Daily dives add a time window worked out from the saved last-played time
 * and dailyDiveResetTime. Unlock state and info text come from per-mode flags on the last passed
 * progression sequence.
 */
using UnityEngine;
using System;

public class SequenceCollection : MonoBehaviour {

    /// <summary>
    /// Until any progression sequence has been passed, only Tutorial counts as the next mode. After
    /// that, the answer is the last passed sequence's nextMode, except for the underage Daily case
    /// below.
    /// </summary>
    public static bool IsNextMode(ModeType modeType) {
        CompetitionSequenceBase lastSequence = CompetitionSequenceBase.GetLastPassedProgressionSequence();
        if (lastSequence != null) {
            // if the player is underage, we need to return friend events instead of competition events
            // This is possibly the most-hackiest way of doing this, but it only affects underage users
            if (PlayerPrefs.GetInt("IsPlayerUnderage", 0) == 1 && lastSequence.nextMode == ModeType.Daily) {
                // This lookup expects a FriendMode collection to be loaded with at least one
                // sequence in its array.
                SequenceCollection friendEvents = SequenceCollection.FindByMode(ModeType.FriendMode);
                return modeType == friendEvents.sequences[0].nextMode;
            } else {
                return (modeType == lastSequence.nextMode);
            }
        } else if (modeType == ModeType.Tutorial) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Each flag key is the prefix plus the enum name, for example "PlayerHasPlayed_FriendMode".
    /// The ticketCost getter reads that key.
    /// </summary>
    public static void SetModePlayed(ModeType modeType) {
        PlayerPrefs.SetInt("PlayerHasPlayed_" + modeType.ToString(), 1);
    }
    
    public static bool HasPlayedMode(ModeType modeType) {
        return PlayerPrefs.GetInt("PlayerHasPlayed_" + modeType.ToString(), 0) == 1;
    }


    public SequenceCollectionChooserMethod chooserMethod;

    public bool isDailyDive;
    
    public bool isFriendMode;
    
    public bool isTutorial;
    
    public string myLevelName = "Mine";
    
    public string myLevelDisplayName = "Mine";
    
    public string myLevelMode = "Default";
    
    public ModeType levelMode = ModeType.Tutorial;
    
    public string myLevelDisplayMode = "Default";
    
    public CompetitionSequenceBase[] sequences;
    
    public bool retryIfFail = true;
    
    public int dailyDiveIntervalMinutes = 60*24;
    
    /// <summary>
    /// TimeSpan.Parse reads this as a time of day, so "12:00" means noon. Both the countdown
    /// methods and the daily window methods use it.
    /// </summary>
    public String dailyDiveResetTime = "12:00";

    [HideInInspector]
    public int _ticketCost = 1;
    
    /// <summary>
    /// The value is stored as DateTime ticks in a string. If nothing is saved, the default "0"
    /// gives tick zero, which is the year 1. That date is long past, so DailyDiveExpired returns
    /// true for a dive that has never been played.
    /// </summary>
    public DateTime GetLastPlayed(){
        String lastPlayedString = PlayerPrefs.GetString(myDictString + ".lastPlayed", "0");
        return new DateTime(Convert.ToInt64(lastPlayedString));
    }
    
    /// <summary>
    /// This uses local time from DateTime.Now, the same clock that the window checks compare
    /// against.
    /// </summary>
    public void SetLastPlayedToNow(){
        PlayerPrefs.SetString( myDictString + ".lastPlayed", System.DateTime.Now.Ticks.ToString() );
    }
    
    /// <summary>
    /// The target starts as today at the reset time and moves dayOffset days on only once that time
    /// has passed. Example with a 12:00 reset: at 15:00, offset 1 gives a 21-hour span. At 09:00 no
    /// offset is added, so the span is 3 hours.
    /// </summary>
    private TimeSpan GetTimeUntilNextUnlock(int dayOffset) {
        DateTime now = System.DateTime.Now;
        TimeSpan resetTime = System.TimeSpan.Parse(dailyDiveResetTime);
        DateTime resetDate = now.Date + resetTime;
        if (DateTime.Compare(now, resetDate) >= 0) {
             resetDate = resetDate.AddDays((double)dayOffset);
        }
        TimeSpan timeDifference = new System.TimeSpan(resetDate.Ticks - now.Ticks);
        return timeDifference;
    }

    // Time until the next section of the competition opens
    public TimeSpan GetTimeUntilOpened() {
        return GetTimeUntilNextUnlock(1);
    }
    // Time in hours:minutes:seconds until the next section of the competition opens
    public string GetTimeUntilString() {
        TimeSpan timeDifference = GetTimeUntilNextUnlock(1);
        return String.Format("{0:00}:{1:00}:{2:00}", timeDifference.Hours, timeDifference.Minutes, timeDifference.Seconds);
    }
    
    // Hours until the next section of the competition opens
    public string GetShortTimeUntilString() {
        TimeSpan timeDifference = GetTimeUntilNextUnlock(1);
        return String.Format("{0}h", timeDifference.Hours);
    }
    
    // Time in hours:minutes:seconds until the next section of the competition closes
    public string GetTimeUntilClosedString() {
        // With offset 2 the target is two days after today's reset, but only once that reset has
        // already passed.
        TimeSpan timeDifference = GetTimeUntilNextUnlock(2);
        return String.Format("{0:00}:{1:00}:{2:00}", timeDifference.Hours, timeDifference.Minutes, timeDifference.Seconds);
    }
    
    /// <summary>
    /// The reset date is the first reset time after the last play, and the dive closes one day
    /// after that. Example with a 12:00 reset: played at 09:00 on day D, it opens at D 12:00 and
    /// closes at D+1 12:00. Played at 13:00, it opens at D+1 12:00 instead.
    /// </summary>
    public bool DailyDiveExpired(){
       
        DateTime lastPlayed = GetLastPlayed();
        TimeSpan resetTime = System.TimeSpan.Parse(dailyDiveResetTime);
        DateTime now = System.DateTime.Now;

        DateTime resetDate = lastPlayed.Date.Add(resetTime);
        if (DateTime.Compare(lastPlayed, resetDate) >= 0) {
            resetDate = resetDate.AddDays(1.0d);
        }
        DateTime timeClosed = resetDate.AddDays(1.0d); //daily dives only last 24/hrs
        if (DateTime.Compare(now, timeClosed) > 0) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Uses the same reset and close dates as DailyDiveExpired. Both ends of the window are
    /// inclusive.
    /// </summary>
    public bool DailyDiveOpened() {
        DateTime lastPlayed = GetLastPlayed();
        TimeSpan resetTime = System.TimeSpan.Parse(dailyDiveResetTime);
        DateTime now = System.DateTime.Now;
        
        DateTime resetDate = lastPlayed.Date.Add(resetTime);
        if (DateTime.Compare(lastPlayed, resetDate) >= 0) {
            resetDate = resetDate.AddDays(1.0d);
        }
        DateTime timeClosed = resetDate.AddDays(1.0d); //daily dives only last 24/hrs
        if (DateTime.Compare(now, resetDate) >= 0 && DateTime.Compare(now, timeClosed) <= 0) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Returns the first match in the array that FindObjectsOfType gives back, or null if none
    /// match. Only active loaded objects are searched.
    /// </summary>
    public static SequenceCollection FindByDictString(string dictString) {
        SequenceCollection[] allSequenceCollections = FindObjectsOfType(typeof(SequenceCollection)) as SequenceCollection[];
        for(int i=0;i<allSequenceCollections.Length;i++) {
            if(allSequenceCollections[i].myDictString==dictString)
                return allSequenceCollections[i];
        }
        return null;
    }

    /// <summary>
    /// Matches on levelMode. When several collections share a mode, the first one found wins.
    /// </summary>
    public static SequenceCollection FindByMode(ModeType mode) {
        SequenceCollection[] allSequenceCollections = FindObjectsOfType(typeof(SequenceCollection)) as SequenceCollection[];
        for(int i=0;i<allSequenceCollections.Length;i++) {
            if(allSequenceCollections[i].levelMode==mode)
                return allSequenceCollections[i];
        }
        return null;
    }

    /// <summary>
    /// Matches on the myLevelMode string rather than the levelMode enum.
    /// </summary>
    public static SequenceCollection FindByModeName(string modeName) {
        SequenceCollection[] allSequenceCollections = FindObjectsOfType(typeof(SequenceCollection)) as SequenceCollection[];
        foreach (SequenceCollection seqCol in allSequenceCollections)
        {
            if (seqCol.myLevelMode == modeName)
            {
                return seqCol;
            }
        }
        return null;
    }

    public int ticketCost 
    {
        set 
        {
            _ticketCost = value;
        }
        get 
        {
            // The cost comes only from the mode. Tutorial is free, and Daily stays free until
            // friend mode has been played; every other case costs 1.
            if (levelMode == ModeType.Tutorial)
            {
                return 0;
            }
            else if (levelMode == ModeType.Daily && !HasPlayedMode(ModeType.FriendMode))
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }

    /// <summary>
    /// With the defaults this is "Mine.Default", which gives keys such as
    /// "Mine.Default.sequenceIndex". Renaming the level or its mode therefore points at different
    /// saved progress.
    /// </summary>
    public string myDictString
    {
        get { return string.Format("{0}.{1}", myLevelName, myLevelMode); }
    }

    /// <summary>
    /// This can be run from the component's context menu to refill the array from child components.
    /// </summary>
    [ContextMenu("Populate Array")]
    public void PopulateArray() {
        sequences = GetComponentsInChildren<CompetitionSequenceBase>();
    }
    
    /// <summary>
    /// Unity calls this in the editor when the component is added or reset, so the array starts
    /// filled.
    /// </summary>
    void Reset() {
        PopulateArray();
    }
    
    // Use this for initialization
    void Start () {
        
        // Only a longer child list is reported; a stale array of the same length passes without a
        // warning.
        CompetitionSequenceBase[] childSequences = GetComponentsInChildren<CompetitionSequenceBase>();
        if(childSequences.Length>sequences.Length) {
            Debug.LogWarning (gameObject.name + ": There are competition sequences in the heirarchy that are not in the array. Select \'Reset\' on the compnent menu.");
        }
    }

    public int sequenceIndex {
        get {
            if(chooserMethod==SequenceCollectionChooserMethod.ProgressManually || chooserMethod==SequenceCollectionChooserMethod.ProgressIfComplete) {
                // Reading the index of an expired daily dive first writes 0, so the daily series
                // starts over.
                if (isDailyDive && DailyDiveExpired()) {
                    sequenceIndex = 0;
                }
                int savedIndex = PlayerPrefs.GetInt(myDictString+".sequenceIndex",0);
                // The clamp lets the value equal sequences.Length. The current getter then writes
                // that back as 0.
                savedIndex = Mathf.Clamp(savedIndex, 0, sequences.Length);
                return savedIndex;
            } else if ( chooserMethod==SequenceCollectionChooserMethod.FirstAvailable ) {
                return 0;
            }
            return 0;
        }
        set {
            
            // Saving right away keeps progress if the game stops before PlayerPrefs would
            // otherwise be written.
            PlayerPrefs.SetInt(myDictString+".sequenceIndex",value);
            PlayerPrefs.Save();
            
        }  
    } // sequenceIndex
    
    public bool IsAvailable() {
        // Friend Mode is always available, since locking the button is a jerk move.
        if (isFriendMode) {
            return true;
        }
        // A null or empty sequences array makes current return null, so the collection is
        // unavailable.
        if(!current) {
            return false;
        }
        if(!isDailyDive) {
	        // Move to the next sequence in the series if this one was completed.
	        while(current.hasBeenCompleted && sequenceIndex<sequences.Length-1 && chooserMethod == SequenceCollectionChooserMethod.ProgressIfComplete) {
	            sequenceIndex++;
	        }
        } 
        // Any remaining completed sequence locks a normal collection; at that point it can only be
        // the last one. Tutorials stay open after completion.
        if(current.hasBeenCompleted && !isDailyDive && !isTutorial ) {
            return false;
        }
        if (isDailyDive) {
            // The result is true unless the time is still before the first reset after the last
            // play.
            return (DailyDiveOpened() || DailyDiveExpired());
        }
        
        return true;
    }

    public CompetitionSequenceBase current {
        
        get {
            if(sequences==null) {
                Debug.LogWarning(gameObject.name+".sequences is null");
                return null;
            }
            if(sequences.Length==0) {
                Debug.LogWarning(gameObject.name+".sequences.Length == 0; returning null for 'current'");
                return null;
            }
            // A saved index that is out of range is written back as 0. For example, a saved 3 with
            // a three-entry array becomes 0.
            if(sequenceIndex>=sequences.Length) {
                Debug.LogWarning(gameObject.name+".sequences.Length is "+sequences.Length+", sequenceIndex is "+sequenceIndex+"; resetting to 0");
                sequenceIndex = 0;
            }
            return sequences[sequenceIndex];
        }
        
        // The setter looks for the same reference in the array. If the value is not found, the
        // saved index stays unchanged.
        set {
            for(int i=0;i<sequences.Length;i++) {
                if(sequences[i]==value) {
                    sequenceIndex = i;
                    break;
                }
            }
        }
    }
    
    public bool wasRecentlyUnlocked {
        get {
            // This is always true, so each case below only checks that the flag went from unset on
            // the old sequence to set on the new one.
            bool unlocked = true;
            if (levelMode == ModeType.Tutorial) {
                return false;
            }
            CompetitionSequenceBase oldLast = CompetitionSequenceBase.GetOldLastPassedProgressionSequence();
            CompetitionSequenceBase newLast = CompetitionSequenceBase.GetLastPassedProgressionSequence();
            if (newLast == null) {
                return false;
            }
            // With no older passed sequence to compare against, any current unlock counts as
            // recent.
            if (oldLast == null) {
                return isUnlocked;
            }
            switch (levelMode) {
            case ModeType.Boss:
                return (!oldLast.unlockBossDive && newLast.unlockBossDive == unlocked);
            case ModeType.Cup:
                return (!oldLast.unlockMineCup && newLast.unlockMineCup == unlocked);
            case ModeType.Daily:
                return (!oldLast.unlockDailyDive && newLast.unlockDailyDive == unlocked);
            case ModeType.FriendMode:
                return (!oldLast.unlockFriendDive && newLast.unlockFriendDive == unlocked);
            case ModeType.Ladder:
                return (!oldLast.unlockLadder && newLast.unlockLadder == unlocked);
            default:
                return false;
            }
        }
    }
    
    /// <summary>
    /// Tutorial is always unlocked. Other modes stay locked until a progression sequence has been
    /// passed, then follow that sequence's flag for the mode.
    /// </summary>
    public bool isUnlocked {
        get {
            if (levelMode == ModeType.Tutorial) {
                return true;
            }
            CompetitionSequenceBase lastSequence = CompetitionSequenceBase.GetLastPassedProgressionSequence();
            if (lastSequence == null) {
                return false;
            }
            switch (levelMode) {
            case ModeType.Boss:
                return lastSequence.unlockBossDive;
            case ModeType.Cup:        
                return lastSequence.unlockMineCup;
            case ModeType.Daily:
                return lastSequence.unlockDailyDive;
            case ModeType.FriendMode:
                return lastSequence.unlockFriendDive;
            case ModeType.Ladder:
                return lastSequence.unlockLadder;
            default:
                return false;
            }
        }
    }
    
    /// <summary>
    /// Returns null when nothing has been passed or the mode has no case. Unlike the unlock checks,
    /// Tutorial has its own text here.
    /// </summary>
    public string currentInfoText {
        get {
            string returnString = null;
            CompetitionSequenceBase lastSequence = CompetitionSequenceBase.GetLastPassedProgressionSequence();
            if (lastSequence == null) {
                return returnString;
            }
            switch (levelMode) {
            case ModeType.Tutorial:
                return lastSequence.infoTextTutorial;
            case ModeType.Boss:
                return lastSequence.infoTextBossDive;
            case ModeType.Cup:        
                return lastSequence.infoTextMineCup;
            case ModeType.Daily:
                return lastSequence.infoTextDailyDive;
            case ModeType.FriendMode:
                return lastSequence.infoTextFriendDive;
            case ModeType.Ladder:
                return lastSequence.infoTextLadder;
            default:
                return returnString;
            }
        }
    }
}
