/*
 * Lists three ways a shown view can treat the status bar.
 */
namespace ChartboostSDK {
	public enum CBStatusBarBehavior {
		Ignore = 0,
		RespectButtons = 1,
		Respect = 2
	}
}
