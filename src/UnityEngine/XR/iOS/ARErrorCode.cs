/*
 * Error codes stored as 64-bit values: the 1xx values cover configuration and sensors, and 200
 * covers world tracking.
 */
namespace UnityEngine.XR.iOS
{
	public enum ARErrorCode : long
	{
		ARErrorCodeUnsupportedConfiguration = 100L,
		ARErrorCodeSensorUnavailable = 101L,
		ARErrorCodeSensorFailed = 102L,
		ARErrorCodeWorldTrackingFailed = 200L,
	}
}
