/*
 * Holds a scene-wide reference to a competition sequence and reports its unique identifier, or the
 * string "null" when none is assigned.
 */
using UnityEngine;

public class GameModeTester : MonoBehaviour {

	public static GameModeTester main;

	public CompetitionSequenceBase testGameModeObj ;

	public string testGameMode
	{
		get
		{
			if(testGameModeObj)
			{
				return testGameModeObj.GetUniqueIdentifier();
			}
			return "null";
		}
	}

	void Awake () 
	{
		main = this;
	}

	public void SetTestObj(CompetitionSequenceBase testGameModeObj)
	{
		this.testGameModeObj = testGameModeObj;
	}


}
