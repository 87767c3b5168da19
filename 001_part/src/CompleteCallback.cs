/// <summary>
/// Called when a load completes.
/// </summary>
public delegate void CompleteCallback();
