/*
 * Rewarded video as the game uses it: ask for a load, show the ad, and learn each outcome from an
 * event raised on a later frame.
 */
namespace SoltaVex.FarmingGame
{
    /// <summary>
    /// The rewarded video ads as the game sees them.
    /// </summary>
    public interface IAdManager
    {
        event AdManager.AdManagerInitializedDelegate adManagerInitialized;
        event AdManager.AdRequestSucceededDelegate adRequestSucceeded;
        event AdManager.AdRequestFailedDelegate adRequestFailed;
        event AdManager.RewardedAdPlaySucceededDelegate rewardedAdPlaySucceeded;
        event AdManager.RewardedAdPlayFailedDelegate rewardedAdPlayFailed;

        bool adsSupported { get; }
        bool adsInitialized { get; }

        void ForceGDPRApplicable();
        /// <summary>
        /// In the tests, this is true once GDPR applies and no consent answer has been given yet.
        /// </summary>
        bool NeedsGDPRConsentFlow();
        void RequestRewardedVideo(string adUnitId = null);
        void ShowRewardedVideo(string adUnitId = null);
        bool IsRewardedVideoLoaded(string adUnitId = null);
    }
}
