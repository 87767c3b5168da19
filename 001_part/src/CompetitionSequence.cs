/*
 * Groups a competition's platforms with story actions for passing or failing.
 */
using UnityEngine;

[System.Serializable]
public class CompetitionSequence
{
	public CompetitionPlatform[] allPlatforms;
	public StoryAction[] actionsAfterPassing;
	public StoryAction[] actionsAfterFailing;
}
