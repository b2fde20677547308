/*
 * Enumerates reasons an ad impression can fail, each with an explicit integer code; no member has
 * code 7.
 */
namespace ChartboostSDK {
	public enum CBImpressionError {
		Internal = 0,
		InternetUnavailable = 1,
		TooManyConnections = 2,
		WrongOrientation = 3,
		FirstSessionInterstitialsDisabled = 4,
		NetworkFailure = 5,
		NoAdFound = 6,
		ImpressionAlreadyVisible = 8,
		NoHostActivity = 9,
		UserCancellation = 10,
		InvalidLocation = 11,
		VideoUnAvailable = 12,
		VideoIdMissing = 13,
		ErrorPlayingVideo = 14,
		InvalidResponse = 15,
		AssetsDownloadFailure = 16,
		ErrorCreatingView = 17,
		ErrorDisplayingView = 18,
	}
}
