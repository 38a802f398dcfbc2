/*
 * Simulated video ad provider that plays no real ads. Initialize marks the provider initialized
 * and hands a coroutine to Task; after 2 seconds it marks an ad ready and raises OnAdReadyEvent.
 * Play marks the provider playing; after 4 seconds it clears that flag and reports full playback.
 * The public events only forward add and remove to private backing events.
 */
using UnityEngine;
using System;
using System.Collections;
using SoltaVex.Core;

namespace SoltaVex.Services.VideoAds
{
    public class DefaultAdsProvider : VideoAdProvider
    {
        private event Action                _onAdReadyEvent;
        private event Action<CompletionStatus>    _onAdCompletedEvent;

        public event Action OnAdReadyEvent
        {
            add     { _onAdReadyEvent += value; }
            remove  { _onAdReadyEvent -= value; }
        }

        public event Action<CompletionStatus> OnAdCompletedEvent
        {
            add     { _onAdCompletedEvent += value; }
            remove  { _onAdCompletedEvent -= value; }
        }

        private bool _isInitialized = false;
        private bool _isAdReady = false;
        private bool _isAdPlaying = false;
        
        public string providerName { get { return "<defaultProvider>"; } }
        public string appId { get { return "<defaultAppId>"; } }

        // Initialize

        public void Initialize()
        {
            _isInitialized = true;
            new Task(SimulateVideoCaching(), true);
        }

        // Flag accessors

        public bool IsInitialized()
        {
            return _isInitialized;
        }

        public bool IsAdReady()
        {
            return _isAdReady;
        }

        public bool IsAdPlaying()
        {
            return _isAdPlaying;
        }

        // Play

        public void Play()
        {
            _isAdPlaying = true;
            new Task(SimulateVideoPlay(), true);
        }

        // Simulation coroutines

        private IEnumerator SimulateVideoCaching()
        {
            yield return new WaitForSeconds(2.0f);
            // Never reset afterwards, so once these 2 seconds pass, every later Play finds an ad
            // ready without caching again.
            _isAdReady = true;

            // Launch event
            if(_onAdReadyEvent != null)
                _onAdReadyEvent();
        }

        private IEnumerator SimulateVideoPlay()
        {
            // Simulate video playback
            yield return new WaitForSeconds(4.0f);
            // Playback here only ever reports FULL_PLAYBACK_COMPLETION, never a skip or a failure.
            _isAdPlaying = false;

            // Launch event
            if (_onAdCompletedEvent != null)
                _onAdCompletedEvent(CompletionStatus.FULL_PLAYBACK_COMPLETION);
        }
    }
}
