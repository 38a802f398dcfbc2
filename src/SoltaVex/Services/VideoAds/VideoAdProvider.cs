using System;

namespace SoltaVex.Services.VideoAds
{
    /// <summary>
    /// A source of video ads behind the VideoAds facade.
    /// </summary>
    public interface VideoAdProvider
    {
        event Action OnAdReadyEvent;
        event Action<CompletionStatus> OnAdCompletedEvent;

        string providerName { get; }
        string appId { get; }

        void Initialize();
        bool IsInitialized();
        bool IsAdReady();
        bool IsAdPlaying();
        void Play();
    }
}
