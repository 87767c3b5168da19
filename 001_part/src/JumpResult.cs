/// <summary>
/// How a dive ended. A dive that lands in the oil without meeting its requirements fails by trick;
/// one that crashes fails by collision.
/// </summary>
public enum JumpResult
{
	JumpPassed,
	JumpFailedByTrick,
	JumpFailedByCollision,
	JumpFailed = JumpFailedByTrick,
	CrashedInWater = JumpFailedByCollision
}
