namespace UnityEngine.XR.iOS
{
    /// <summary>
    /// ARTrackingStateNotAvailable is zero, so an unset field reads as no tracking. Unlike
    /// ARTrackingQuality below, these members take values by position, so inserting one renumbers
    /// those after it.
    /// </summary>
    public enum ARTrackingState {
	    ARTrackingStateNotAvailable,
	    ARTrackingStateLimited,
	    ARTrackingStateNormal
	}

    /** (iOS 11.3+) Possible qualities of tracking for an @ref ARSessionTrackingStateLimited state. */
    public enum ARTrackingQuality : long {
        /** Tracking might be available soon, but is not right now. @see ARTrackingStateLimited*/
        ARTrackingQualityNotAvailable = 0,
        /** Low-quality tracking information, typically with explanation. @see ARTrackingStateLimited */
        ARTrackingQualityLimited = 1,
        /** Low-quality tracking information with no known cause. @see ARTrackingStateLimited */
        ARTrackingQualityPoor = 2,
        /** Full-quality tracking. */
        ARTrackingQualityGood = 3,
    }

    /** Possible causes for a change in tracking state. */
    public enum ARTrackingStateReason {
        /** There is no known cause for the current tracking state. @see ARTrackingStateLimited */
        ARTrackingStateReasonNone,
        /** Tracking is still initializing. @see ARTrackingStateLimited */
        ARTrackingStateReasonInitializing,
        /** Tracking is limited due to excessive motion. @see ARTrackingStateLimited */
        ARTrackingStateReasonExcessiveMotion,
        /** Tracking is limited due to insufficient features. @see ARTrackingStateLimited */
        ARTrackingStateReasonInsufficientFeatures,
    }
}
