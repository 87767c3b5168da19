/// <summary>
/// Random quotes pick one statement; a conversation (EVENT) steps through them in order.
/// </summary>
public enum DialogType
{
	RandomQuotes,
	Conversation,
	EVENT = Conversation
}

/// <summary>
/// What closes an in-game dialog: a press, a release, or its time running out.
/// </summary>
public enum DialogExitType
{
	KeyPress,
	KeyRelease,
	Timed
}

/// <summary>
/// Who speaks a statement.
/// </summary>
public enum DialogPlayer
{
	Opponent,
	HUBO
}

public static class Player
{
	public const DialogPlayer HUBO = DialogPlayer.HUBO;
}
