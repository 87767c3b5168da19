/// <summary>
/// What a cumulative competition adds up over its platforms.
/// </summary>
public enum CumulativeType
{
	None,
	PointCounting,
	HeadPopoff,
	ObjectSmash,
	Angle
}

/// <summary>
/// The league a cup competition belongs to.
/// </summary>
public enum MineCupType
{
	OpenLeague,
	UnderdogLeague,
	SharksLeague,
	DiveAceLeague,
	SuperstarsLeague
}
