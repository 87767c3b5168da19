/*
 * Shows a random three-word sign across three slots, where each slot shows either a text mesh or,
 * for the word "<>", a biscuit sprite. The Activate methods first lower the sign submenus if they
 * are up or moving, and then wait for all of them to stop animating before picking a sign. The
 * words hide the score numbers, and DeactivatePreviousSigns brings the scores back and lowers the
 * judge hands. SignData reads slots and sizes through the static main, which Awake sets.
 */
using UnityEngine;
using System.Collections;

public class JudgeSignControl : MonoBehaviour {
	public static JudgeSignControl main;
	public SignData[] randomWantBiscuitsSigns;
	public SignData[] randomCongratsSigns;
	public SignData[] randomFailureSigns;
	
	/// <summary>
	/// The slots the current sign turned on, which are hidden again before the next sign or on
	/// deactivation.
	/// </summary>
	GameObject[] objectsToDeactivate;

	public GameObject[] scoreNumbers;

	public SubmenuController[] signSubmenus;
	public tk2dTextMesh[] baseTexts;
	public tk2dSprite[] biscuitSprites;

	/// <summary>
	/// The scale for a word is looked up by its character count; longer words use the last entry.
	/// </summary>
	public float[] textSizesPerCharacterLength = new float[]
	{
		1, 1, 1, 1, 1, 1, 1
	};

	public void Awake()
	{
		main = this;
		// GetActivateSigns also writes each word into baseTexts, so this call fills the texts as
		// well as hiding the slots.
		MakeAllBribeSignsInactive();
	}

	public void ActivateRandomWantBiscuitsSigns()
	{
		// Submenu 0 stands in for the whole set when checking whether the signs are up.
		if (signSubmenus[0].submenuActive || signSubmenus[0].isAnimating)
		{
			foreach (SubmenuController signSM in signSubmenus)
				signSM.submenuActive = false;

			StartCoroutine (ActivateSignsAfterAnimation(randomWantBiscuitsSigns));
		}
		else
			ActivateRandomSignHelper(randomWantBiscuitsSigns);
	}

	public void ActivateRandomCongratsSigns()
	{
		if (signSubmenus[0].submenuActive || signSubmenus[0].isAnimating)
		{
			foreach (SubmenuController signSM in signSubmenus)
				signSM.submenuActive = false;
			
			StartCoroutine (ActivateSignsAfterAnimation(randomCongratsSigns));
		}
		else
			ActivateRandomSignHelper(randomCongratsSigns);
	}

	public void ActivateRandomFailureSigns()
	{
		if (signSubmenus[0].submenuActive || signSubmenus[0].isAnimating)
		{
			foreach (SubmenuController signSM in signSubmenus)
				signSM.submenuActive = false;
			
			StartCoroutine (ActivateSignsAfterAnimation(randomFailureSigns));
		}
		else
			ActivateRandomSignHelper(randomFailureSigns);
	}

	public IEnumerator ActivateSignsAfterAnimation(SignData[] newSigns)
	{
		// Checks once per frame until no sign submenu is animating.
		while (true)
		{
			bool allFinished = true;
			
			foreach (SubmenuController sm in signSubmenus)
			{
				if (sm.isAnimating)
					allFinished = false;
			}
			
			if (allFinished)
				break;
			else yield return 0;
		}
		
		ActivateRandomSignHelper(newSigns);
	}
	
	public IEnumerator DeactivateSignsAfterAnimation()
	{
		while (true)
		{
			bool allFinished = true;
			
			foreach (SubmenuController sm in signSubmenus)
			{
				if (sm.isAnimating)
					allFinished = false;
			}
			
			if (allFinished)
				break;
			else yield return 0;
		}
		
		DeactivatePreviousSigns();
	}

	public void ActivateRandomSignHelper(SignData[] randomSigns)
	{
		// Random.Range with ints excludes the max, so any index from 0 to Length-1 can be chosen;
		// the array must have at least one entry.
		SignData currentSign = randomSigns[Random.Range(0, randomSigns.Length)];
		// The previous sign's words and biscuits are hidden first, so no slot shows both.
		if (objectsToDeactivate != null)
			foreach (GameObject gobj in objectsToDeactivate)
				if (gobj)
					gobj.active = false;
		objectsToDeactivate = currentSign.GetActivateSigns();
		
		// Score numbers and sign words share the sign space, so the scores are hidden while words
		// show. A sign of fewer than three words leaves empty slots.
		foreach (GameObject gobj in scoreNumbers)
			gobj.active = false;
		// With fewer than three words, the unused entries are null and are skipped.
		foreach (GameObject gobj in objectsToDeactivate)
			if (gobj)
				gobj.active = true;
		
		// The submenus are raised only when they are not already up.
		if (!signSubmenus[0].submenuActive)
		{
			foreach (SubmenuController s in signSubmenus)
				s.submenuActive = true;
		}
	}
	
	public void DeactivatePreviousSigns()
	{
		// Exactly three judge hands are lowered.
		for (int i = 0; i < 3; i++)
		{
			InGameMenuController.main.judgeHands[i].submenuActive = false;
		}
		
		if (objectsToDeactivate != null)
			foreach (GameObject gobj in objectsToDeactivate)
				if (gobj)
					gobj.active = false;
		
		foreach (GameObject gobj in scoreNumbers)
			gobj.active = true;
	}
		
	public void MakeAllBribeSignsInactive()
	{
		foreach (SignData sd in randomWantBiscuitsSigns)
		{
			GameObject[] allObjs = sd.GetActivateSigns();
			foreach (GameObject gobj in allObjs)
			{
				if (gobj) // If valid reference (not null)
					gobj.active = false;
				else
					Debug.LogWarning("There is a null GameObject in JudgeSignControl.");
			}
		}
	}

	/// <summary>
	/// Runs from the component's context menu in the editor.
	/// </summary>
	[ContextMenu("Validate sign names")]
	public void Validate()
	{
		int warnings = 0;

		warnings += Validate("Congrat", randomCongratsSigns);
		warnings += Validate("Failure", randomFailureSigns);
		warnings += Validate("Want Biscuits", randomWantBiscuitsSigns);

		if (warnings > 0)
			Debug.LogWarning("Validation completed; "+warnings+" possible errors found.");
		else
			Debug.Log("Validation completed. No errors found.");
	}

	public int Validate(string thisName, SignData[] signArray)
	{
		if (signArray.Length == 0)
		{
			Debug.LogWarning("Sign Array "+thisName+" is empty!");
			return 1;
		}

		int warnings = 0;
		for (int signIndex = 0; signIndex < signArray.Length; signIndex++)
		{
			// Splits on single spaces, so a double space yields an empty word that still counts
			// toward three.
			string[] words = signArray[signIndex].automaticString.Split(" "[0]);

			if (words.Length != 3)
			{
				Debug.LogWarning("Sign Array "+thisName+" index "+signIndex+": length is "+words.Length+", it should be 3");
				warnings++;
			}

			for (int wordIndex = 0; wordIndex < words.Length; wordIndex++)
			{
				// Warns only when a word is longer than the size table: with 7 entries, an
				// 8-letter word warns, and a 7-letter word silently uses entry 6.
				if (words[wordIndex].Length > textSizesPerCharacterLength.Length)
				{
					Debug.LogWarning("Sign Array "+thisName+" index "+signIndex +": Word "+wordIndex+" ("+words[wordIndex]+") might be too long");
					warnings++;
				}
			}
		}

		return warnings;
	}
}

[System.Serializable]
public class SignData
{
	public string automaticString;

	/// <summary>
	/// Fills one slot per word and returns a three-entry array, or an empty array when the string
	/// is null or empty.
	/// </summary>
	public GameObject[] GetActivateSigns()
	{
		if (automaticString == null || automaticString == string.Empty)
		{
			Debug.LogError("string for this SignData was null!");
			return new GameObject[0];
		}

		GameObject[] activateSigns = new GameObject[3];
		string[] words = automaticString.Split(" "[0]);
		if (words.Length != 3)
		{
			Debug.LogWarning(automaticString+" has "+words.Length+" words; it should be 3.");
		}
		for (int wordIndex = 0; wordIndex < words.Length; wordIndex++)
		{
			if (words[wordIndex] == "<>")
			{
				activateSigns[wordIndex] = JudgeSignControl.main.biscuitSprites[wordIndex].gameObject;
			}
			else
			{
				JudgeSignControl.main.baseTexts[wordIndex].text = words[wordIndex];
				// The clamp keeps the index in range: "Biscuits" (8 letters) with 7 entries uses
				// entry 6.
				float sizeVal = JudgeSignControl.main.textSizesPerCharacterLength[Mathf.Clamp(words[wordIndex].Length, 0, JudgeSignControl.main.textSizesPerCharacterLength.Length - 1)];
				JudgeSignControl.main.baseTexts[wordIndex].transform.localScale = new Vector3(sizeVal, sizeVal, sizeVal);
				activateSigns[wordIndex] = JudgeSignControl.main.baseTexts[wordIndex].gameObject;
			}
		}

		return activateSigns;
	}
}
