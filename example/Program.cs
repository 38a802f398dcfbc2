using System;
using SoltaVex.FarmingGame;
using SoltaVex.Services.VideoAds;
using SoltaVex.Shaders;
using UnityEngine;
using UnityEngine.UI;

// Plays the engine's part: loads the game's first component, runs frames, and makes once each the
// calls that the game's screens would make.
GameObject app = new GameObject("App");
app.AddComponent<AppManagerGame>();
Host.RunFrames(2);

// Rewarded video through the MoPub stand-in, for an offer of 5 coins.
IAdManager ads = AppManagerGame.adManager;
AppManagerGame.playerInfo.adOfferManager.currentAdOffer = new AdOffer { awardData = new AwardData { quantity = 5, item = "coins" } };
ads.adRequestSucceeded += adUnitId => Console.WriteLine("Ad loaded: " + adUnitId);
ads.rewardedAdPlaySucceeded += adUnitId => Console.WriteLine("Reward granted for: " + adUnitId);
ads.RequestRewardedVideo();
ads.ShowRewardedVideo();
Host.RunFrames(10);
Console.WriteLine("Rewarded video still loaded: " + ads.IsRewardedVideoLoaded());

// Video ads facade over the simulated provider.
VideoAds videoAds = new VideoAds();
videoAds.OnVideoAdReady += () =>
{
    Console.WriteLine("Video ad ready at " + Time.time.ToString("0.0") + " s; playing it");
    videoAds.PlayAdvertisement();
};
videoAds.OnVideoAdExit += status => Console.WriteLine("Video ad exit at " + Time.time.ToString("0.0") + " s: " + status);
videoAds.Setup(new UnityAdsProvider("rewardedVideo"));
Console.WriteLine("Provider: " + videoAds.ProviderInfo);
Host.RunFrames(70);

// Grayscale image at half strength.
Material shared = new Material("Grayscale");
GameObject picture = new GameObject("Picture");
picture.AddComponent<Image>();
GrayscaleImage grayscale = picture.AddComponent<GrayscaleImage>();
grayscale.grayscaleImageMaterial = shared;
grayscale.amount = 0.5f;
Host.RunFrames(1);
Console.WriteLine("Grayscale amount on the renderer's material: " + picture.GetComponent<CanvasRenderer>().GetMaterial(0).GetFloat("_GrayscaleAmount"));

UnityEngine.Object.Destroy(app);
