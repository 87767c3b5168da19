/// <summary>
/// The iOS devices OffsetForDevice tells apart by screen width.
/// </summary>
public enum DeviceType
{
	Iphone,
	Iphone4,
	Iphone5,
	Ipad,
	RetinaIpad
}
