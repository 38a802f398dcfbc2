/*
 * Drives VideoAds through a UnityAdsProvider and counts frames: the ad becomes ready after 20
 * frames, and it exits 40 frames after playback starts. The second test sends Console.Out to a
 * StringWriter so the logged errors and warnings can be asserted. It checks that each refused call
 * leaves the state unchanged and adds no extra exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SoltaVex.Services.VideoAds;
using UnityEngine;
using Xunit;

public class VideoAdsTests
{
    [Fact]
    public void AdIsReadyAfterTwoSecondsAndCompletesFourSecondsAfterPlay()
    {
        VideoAds videoAds = new VideoAds();
        int ready = 0;
        List<CompletionStatus> exits = new List<CompletionStatus>();
        videoAds.OnVideoAdReady += () => ready++;
        videoAds.OnVideoAdExit += exits.Add;
        Assert.Equal("<undefined>", videoAds.ProviderInfo);

        videoAds.Setup(new UnityAdsProvider("rewardedVideo"));
        // The info string is fixed as shown, even though a string argument was passed to the
        // provider.
        Assert.Equal("<defaultProvider> (<defaultAppId>)", videoAds.ProviderInfo);
        // Running 19 frames and then 1 more pins the boundary: the ad is not ready at 19 frames,
        // and the ready event fires exactly once at 20.
        Host.RunFrames(19);
        Assert.False(videoAds.IsAdvertisementReadyToPlay());
        Host.RunFrames(1);
        Assert.Equal(1, ready);
        Assert.True(videoAds.IsAdvertisementReadyToPlay());

        videoAds.PlayAdvertisement();
        // In the same way, the exit arrives on the 40th frame after play, and its status is
        // FULL_PLAYBACK_COMPLETION.
        Host.RunFrames(39);
        Assert.Empty(exits);
        Host.RunFrames(1);
        Assert.Equal(new[] { CompletionStatus.FULL_PLAYBACK_COMPLETION }, exits);
    }

    [Fact]
    public void RefusalsAreLoggedAndChangeNothing()
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // The finally block restores the console even if an assertion throws.
        Console.SetOut(log);
        try
        {
            VideoAds videoAds = new VideoAds();
            int exits = 0;
            videoAds.OnVideoAdExit += status => exits++;

            videoAds.Setup(null);
            Assert.Contains("Error: Failed to setup VideoAds: provider is null.", log.ToString());
            Assert.Equal("<undefined>", videoAds.ProviderInfo);
            videoAds.PlayAdvertisement();
            Assert.Contains("Error: Failed to play a video ad: provider is null.", log.ToString());

            videoAds.Setup(new UnityAdsProvider());
            DefaultAdsProvider second = new DefaultAdsProvider();
            videoAds.Setup(second);
            Assert.Contains("Error: Failed to setup VideoAds: a provider is already set.", log.ToString());
            // The rejected second provider is never initialized.
            Assert.False(second.IsInitialized());

            // Play fails here because the 20 frames needed for readiness have not run yet.
            videoAds.PlayAdvertisement();
            Assert.Contains("Error: Failed to play a video ad: provider has no video ad ready to play.", log.ToString());
            Host.RunFrames(20);
            videoAds.PlayAdvertisement();
            // The first call starts playback, and this second call is skipped with a warning.
            videoAds.PlayAdvertisement();
            Assert.Contains("Warning: Skip video ad playback: provider is already playing.", log.ToString());
            Host.RunFrames(80);
            // Only one exit is counted after 80 frames, so the skipped call queued no playback.
            Assert.Equal(1, exits);
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
