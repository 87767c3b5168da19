/*
 * A serializable list of statements, each with a speaker and text, from which one is picked at
 * random.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class PregameDialog 
{
	public	List<DialogStatement>	statements	=	new	List<DialogStatement>();
	public	DialogType	type	=	DialogType.RandomQuotes;

	public PregameDialog()
	{
		statements.Add(new DialogStatement());
	}
	
	public DialogStatement	GetRandomStatement()
	{
		// Integer Random.Range excludes its upper bound, so any index from 0 to Count - 1 can be
		// returned.
		return	statements[Random.Range(0, statements.Count)];
	}
}

[System.Serializable]
public class DialogStatement 
{
	public	DialogPlayer player = DialogPlayer.Opponent;
	public	string		statementText	=	string.Empty;
}
