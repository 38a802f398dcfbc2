/*
 * How a video ad ended; full playback is its only value.
 */
namespace SoltaVex.Services.VideoAds
{
    public enum CompletionStatus
    {
        FULL_PLAYBACK_COMPLETION
    }
}
