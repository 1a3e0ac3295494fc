/*
 * Event IDs for real-time clock errors, written as integers by EventLogUtils and offered as a
 * provider's DefaultErrorCode.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    public enum WindowsEventCodes
    {
        RealTimeClockUndefined = 7180,
        RealTimeClockCMDExitError = 7181,
        RealTimeClockDictionarySetupError = 7182,
        RealTimeClockW32TimeError = 7183,
        RealTimeClockW32TimeServiceError = 7184
    }
}
