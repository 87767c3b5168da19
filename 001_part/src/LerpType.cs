/// <summary>
/// The easing curves of Utilities.LerpWithType: Sinerp eases out, Berp overshoots and settles.
/// </summary>
public enum LerpType
{
	Sinerp,
	Berp
}
