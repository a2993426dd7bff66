/*
 * Placement and size options taken by the banner creation call.
 */
namespace PelvoVik
{
	public enum AdHorizontalAlignment
	{
		Center = 0,
		Left = 1,
		Right = 2,
		Stretch = 3,
	}

	public enum AdVerticalAlignment
	{
		Center = 0,
		Top = 1,
		Bottom = 2,
		Stretch = 3,
	}

	public enum AdFormat
	{
		Banner,
		SmartBanner
	}
}
