/*
 * Drives the rewarded-video path from end to end. Each test builds AppManagerGame on a new
 * GameObject, sets MoPubSimulation's switches, calls IAdManager, and then runs host frames so that
 * the simulated SDK's delayed callbacks arrive. Results come from subscribed events, from
 * IsRewardedVideoLoaded, and from the captured console, where the game's log, dialogs and
 * analytics events land. The simulation switches and the frame loop are static, so the constructor
 * resets the switches and Dispose drains pending callbacks before the next test starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SoltaVex.FarmingGame;
using SoltaVex.Services.PlayerID;
using UnityEngine;
using Xunit;

// The engine stand-in's frame loop and the SDK stand-in are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AdManagerTests : IDisposable
{
    /// <summary>
    /// The no-ads dialog's log line, as DialogUtil joins the title, content and button.
    /// </summary>
    private const string NoAdsDialog = "Dialog: DEFAULT_ERROR_TITLE / NO_ADS_AVAILABLE / OK";

    private readonly StringWriter _log = new StringWriter();
    private readonly TextWriter _console = Console.Out;
    private GameObject _app;

    /// <summary>
    /// Puts the switches that tests change back to their defaults, since an earlier test may have
    /// left one set, and redirects the console so that Log sees everything UnityEngine.Debug
    /// writes.
    /// </summary>
    public AdManagerTests()
    {
        MoPubSimulation.SdkSupported = true;
        MoPubSimulation.NoFill = false;
        MoPubSimulation.FailToPlay = false;
        MoPubSimulation.ExpiresAfterSeconds = 0f;
        MoPubSimulation.GdprApplies = false;
        MoPubSimulation.ConsentDialogFails = false;
        MoPubSimulation.ConsentStatus = MoPubBase.Consent.Status.Unknown;
        Console.SetOut(_log);
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(_app);
        // Destroying the app sends OnDestroy, which disposes the ad subsystem; the five frames let
        // callbacks already queued with Host.Later run now rather than inside the next test.
        Host.RunFrames(5);
        Console.SetOut(_console);
    }

    private string Log
    {
        get { return _log.ToString(); }
    }

    /// <summary>
    /// Loads the game's first component, as the engine does, with an offer of 5 coins on screen.
    /// </summary>
    private IAdManager StartApp(int frames = 1)
    {
        _app = new GameObject("App");
        _app.AddComponent<AppManagerGame>();
        AppManagerGame.playerInfo.adOfferManager.currentAdOffer = new AdOffer { awardData = new AwardData { quantity = 5, item = "coins" } };
        // Host.Later(0) resumes one frame later (ceil(0 / 0.1 - 0.001) = 0, raised to 1), so the
        // default single frame lets callbacks queued during start-up run; StartApp(0) returns
        // before any of them.
        Host.RunFrames(frames);
        return AppManagerGame.adManager;
    }

    [Fact]
    public void RewardedVideoLoadsPlaysAndRewardsThroughAppManagerGame()
    {
        IAdManager ads = StartApp();
        List<string> rewarded = new List<string>();
        ads.rewardedAdPlaySucceeded += rewarded.Add;

        ads.RequestRewardedVideo();
        Host.RunFrames(2);
        Assert.True(ads.IsRewardedVideoLoaded());

        ads.ShowRewardedVideo();
        // The start event is logged inside the call, before any frame runs, and its value joins
        // the offer's quantity and item, 5 and coins.
        Assert.Contains("Mentor event: videoAdStarted, MoPub, 5_coins", Log);
        // The simulated play shows the ad one frame later and grants the reward and the close on
        // the frame after that, so three frames are enough.
        Host.RunFrames(3);
        Assert.Single(rewarded);
        Assert.Contains("Mentor event: videoAdComplete, MoPub, 5_coins", Log);
        // The play used up the loaded ad, so another request is needed before the next show.
        Assert.False(ads.IsRewardedVideoLoaded());

        // A show asked for before the load is queued, and plays when the load comes in.
        ads.ShowRewardedVideo();
        ads.RequestRewardedVideo();
        Host.RunFrames(5);
        Assert.Equal(2, rewarded.Count);
    }

    [Fact]
    public void NoFillAndFailureToPlayShowTheNoAdsDialog()
    {
        IAdManager ads = StartApp();
        List<string> failures = new List<string>();
        ads.adRequestFailed += adUnitId => failures.Add("request");
        ads.rewardedAdPlayFailed += adUnitId => failures.Add("play");

        MoPubSimulation.NoFill = true;
        ads.RequestRewardedVideo();
        // The show is asked for while the request that will fail is still pending.
        ads.ShowRewardedVideo();
        Host.RunFrames(2);
        // Only the request failure is raised; the pending show does not turn into a play failure,
        // yet the no-ads dialog still appears.
        Assert.Equal(new[] { "request" }, failures);
        Assert.Contains(NoAdsDialog, Log);
        Assert.False(ads.IsRewardedVideoLoaded());

        MoPubSimulation.NoFill = false;
        MoPubSimulation.FailToPlay = true;
        // Clearing the log makes the next dialog check count only the play failure.
        _log.GetStringBuilder().Clear();
        ads.RequestRewardedVideo();
        Host.RunFrames(2);
        ads.ShowRewardedVideo();
        Host.RunFrames(3);
        Assert.Equal(new[] { "request", "play" }, failures);
        Assert.Contains(NoAdsDialog, Log);
        Assert.DoesNotContain("videoAdComplete", Log);
    }

    [Fact]
    public void NoAdIsLoadedBeforeTheAdvertisingIdOrAfterExpiryOrDispose()
    {
        // A fresh start of the app: the device has not yet told its advertising id.
        foreach (FieldInfo field in typeof(PlayerID).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            // Clears PlayerID's private statics, so the id is neither requested nor known, as
            // after a fresh launch.
            field.SetValue(null, null);
        }
        // With zero frames, the request below is made before the device's answer can arrive.
        IAdManager ads = StartApp(0);
        ads.RequestRewardedVideo();
        Host.RunFrames(3);
        Assert.DoesNotContain("Requesting rewarded video", Log);
        Assert.False(ads.IsRewardedVideoLoaded());

        // One second is ten frames of 0.1 s (ceil(10 - 0.001) = 10), counted from the load.
        MoPubSimulation.ExpiresAfterSeconds = 1f;
        ads.RequestRewardedVideo();
        Host.RunFrames(2);
        Assert.True(ads.IsRewardedVideoLoaded());
        // Ten more frames carry past the expiry, which removes the ad unit and raises the expired
        // event.
        Host.RunFrames(10);
        Assert.False(ads.IsRewardedVideoLoaded());

        // Destroyed while a request is under way: the manager ignores the load that follows.
        ads.RequestRewardedVideo();
        UnityEngine.Object.Destroy(_app);
        Host.RunFrames(2);
        Assert.False(ads.IsRewardedVideoLoaded());
    }

    [Fact]
    public void DeviceWhereTheSdkThrowsGetsTheNotSupportedDialog()
    {
        IAdManager ads = StartApp();
        ads.RequestRewardedVideo();
        Host.RunFrames(2);

        // From here every MoPubAndroid call throws PlatformNotSupportedException, and the show
        // runs into it at once, with no frame run.
        MoPubSimulation.SdkSupported = false;
        ads.ShowRewardedVideo();
        // The manager reports itself unsupported and shows the not-supported dialog within the
        // same call.
        Assert.False(ads.adsSupported);
        Assert.Contains("Dialog: DEFAULT_ERROR_TITLE / Ads are not currently supported on this device. / OK", Log);
        Assert.DoesNotContain("videoAdStarted", Log);
    }

    [Fact]
    public void ConsentDialogComesBeforeTheFirstRequest()
    {
        IAdManager ads = StartApp();
        // GdprApplies is false by default, so no consent flow is needed.
        Assert.False(ads.NeedsGDPRConsentFlow());
        ads.ForceGDPRApplicable();
        // Forcing sets GdprApplies to true while the status is still Unknown, which makes the flow
        // needed.
        Assert.True(ads.NeedsGDPRConsentFlow());
        bool? consentFlowNeededAtLoad = null;
        // ??= keeps only the first load's answer, so false means consent was settled before any ad
        // loaded.
        ads.adRequestSucceeded += adUnitId => consentFlowNeededAtLoad ??= ads.NeedsGDPRConsentFlow();

        ads.RequestRewardedVideo();
        // Asked again while the dialog is still loading: this waits for consent too.
        ads.RequestRewardedVideo();
        // The simulated dialog takes a frame each to load, show and receive the answer (Consented
        // by default), and the ad's load follows; six frames cover all of these.
        Host.RunFrames(6);
        Assert.Equal(MoPubBase.Consent.Status.Consented, MoPubSimulation.ConsentStatus);
        Assert.False(consentFlowNeededAtLoad);
        Assert.True(ads.IsRewardedVideoLoaded());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ConsentFlowWithNoAnswerStillRequestsTheAd(bool gdprApplies)
    {
        // With GDPR applying the dialog fails to load; without, no dialog is wanted.
        MoPubSimulation.GdprApplies = gdprApplies;
        MoPubSimulation.ConsentDialogFails = true;
        IAdManager ads = StartApp();

        ads.RequestRewardedVideo();
        Host.RunFrames(3);
        Assert.True(ads.IsRewardedVideoLoaded());
        // With no answer the status stays Unknown, so the flow is still needed exactly when GDPR
        // applies.
        Assert.Equal(gdprApplies, ads.NeedsGDPRConsentFlow());
    }
}
