/*
 * Defines four request states: not requested, in progress, succeeded or failed.
 */
namespace ElviRix.Service
{
    public enum SocialProvidersStatus
    {
        /// <summary>
        /// Each value is a distinct bit, and none is zero.
        /// </summary>
        NotRequest = 1,
        RequestSucceed = 2,
        RequestFailed = 4,
        IsRequesting = 8
    }
}
