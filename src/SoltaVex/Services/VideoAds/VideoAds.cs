/*
 * Lazily created shared facade over a single VideoAdProvider. Setup takes a provider only once: it
 * subscribes to the provider's ready and completion events first, then initializes it. Those
 * events are passed unchanged to OnVideoAdReady and OnVideoAdExit subscribers. PlayAdvertisement
 * runs its checks in a fixed order and logs and returns at the first one that fails.
 */
using System;
using SoltaVex.Core;

namespace SoltaVex.Services.VideoAds
{
    public class VideoAds
    {
        private static VideoAds _instance;

        private event Action                _onVideoAdReady;
        private event Action<CompletionStatus>    _onVideoAdExit;
        private VideoAdProvider             _provider;

        public VideoAds()
        {
            
        }

        /// <summary>
        /// Creates the shared instance on first read; the public constructor still lets code make
        /// separate instances that do not share its provider.
        /// </summary>
        public static VideoAds instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new VideoAds();
                }
                return _instance;
            }
        }

        public event Action OnVideoAdReady
        {
            add { _onVideoAdReady += value; }
            remove { _onVideoAdReady -= value; }
        }

        public event Action<CompletionStatus> OnVideoAdExit
        {
            add { _onVideoAdExit += value; }
            remove { _onVideoAdExit -= value; }
        } 

        // Public API ------------------------------------------------------------

        public void Setup(VideoAdProvider provider)
        {
            if (provider == null)
            {
                Debug.LogError("Failed to setup VideoAds: provider is null.");
                return;
            }

            // A second provider is refused rather than swapped in, so the first provider's
            // subscriptions stay the only ones.
            if (_provider != null)
            {
                Debug.LogError("Failed to setup VideoAds: a provider is already set.");
                return;
            }

            _provider = provider;

            // Subscribed before Initialize, so a ready event raised during initialization still
            // reaches listeners.
            _provider.OnAdReadyEvent += VideoAdReadyToPlayHandler;
            _provider.OnAdCompletedEvent += VideoAdCompletionHandler;

            _provider.Initialize();
        }

        public String ProviderInfo
        {
            get
            {
                if (_provider == null)
                {
                    return "<undefined>";
                }
                else
                {
                    return _provider.providerName + " (" + _provider.appId + ")";
                }
            }
        }

        /// <summary>
        /// With DefaultAdsProvider this stays false for the first 2 seconds after Setup.
        /// </summary>
        public bool IsAdvertisementReadyToPlay()
        {
            if(_provider == null)
            {
                return false;
            }
            return _provider.IsAdReady();
        }

        /// <summary>
        /// The checks run in order: a provider exists, it is initialized, it is not already
        /// playing, and an ad is ready. Only a playback in progress logs a warning; every other
        /// failed check logs an error.
        /// </summary>
        public void PlayAdvertisement()
        {
            if(_provider == null)
            {
                Debug.LogError("Failed to play a video ad: provider is null.");
                return;
            }

            if (!_provider.IsInitialized())
            {
                Debug.LogError("Failed to play a video ad: provider is not correctly initialized.");
                return;
            }

            if (_provider.IsAdPlaying())
            {
                Debug.LogWarning("Skip video ad playback: provider is already playing.");
                return;
            }

            if(!IsAdvertisementReadyToPlay())
            {
                Debug.LogError("Failed to play a video ad: provider has no video ad ready to play.");
                return;
            }

            _provider.Play();
        }

        // Provider Callbacks ----------------------------------------------------

        private void VideoAdReadyToPlayHandler()
        {
            if (_onVideoAdReady != null)
                _onVideoAdReady();
        }

        private void VideoAdCompletionHandler(CompletionStatus status)
        {
            if (_onVideoAdExit != null)
                _onVideoAdExit(status);
        }
    }
}
