/// <summary>
/// How a sequence collection picks which of its sequences to run.
/// </summary>
public enum SequenceCollectionChooserMethod
{
	ProgressManually,
	ProgressIfComplete,
	FirstAvailable,
	Repeat
}
