// Stand-in for the MoPub ads SDK, which is not to be had here: the members that AdManager calls, over
// a simulated ad network, device and user. Its callbacks come on a later frame of the engine
// stand-in, never inside the call, as a real SDK's do. MoPubSimulation's settings pick what happens.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the simulated ad network, device and user do; the example and the tests set these.
/// </summary>
public static class MoPubSimulation
{
    public static bool SdkSupported = true; // false: every MoPubAndroid call throws
    public static bool NoFill;
    public static bool FailToPlay;
    public static float ExpiresAfterSeconds; // after loading; 0 for never
    public static bool? GdprApplies = false; // null while unknown
    public static bool ConsentDialogFails;
    public static MoPubBase.Consent.Status ConsentStatus = MoPubBase.Consent.Status.Unknown; // as the SDK holds it
    public static MoPubBase.Consent.Status UserConsentAnswer = MoPubBase.Consent.Status.Consented; // in the dialog
}

public class MoPubBase
{
    public class SdkConfiguration
    {
        public string AdUnitId;
    }

    public class Consent
    {
        public enum Status
        {
            Unknown,
            Denied,
            Consented
        }
    }
}

public class MoPubAndroid : MoPubBase
{
    public static bool? IsGdprApplicable
    {
        get { CheckSupported(); return MoPubSimulation.GdprApplies; }
    }

    public static Consent.Status CurrentConsentStatus
    {
        get { CheckSupported(); return MoPubSimulation.ConsentStatus; }
    }

    public static bool ShouldShowConsentDialog
    {
        get { CheckSupported(); return MoPubSimulation.GdprApplies == true && MoPubSimulation.ConsentStatus == Consent.Status.Unknown; }
    }

    public static void InitializeSdk(SdkConfiguration configuration)
    {
        CheckSupported();
        MoPubManager.InitializeSdk(configuration.AdUnitId);
    }

    public static void ForceGdprApplicable()
    {
        CheckSupported();
        MoPubSimulation.GdprApplies = true;
    }

    public static void LoadConsentDialog()
    {
        CheckSupported();
        MoPubManager.LoadConsentDialog();
    }

    public static void ShowConsentDialog()
    {
        CheckSupported();
        MoPubManager.ShowConsentDialog();
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        CheckSupported();
    }

    public static void RequestRewardedVideo(string adUnitId, object mediationSettings, string keywords, string userDataKeywords,
        double latitude, double longitude, string customerId)
    {
        CheckSupported();
        MoPubManager.RequestRewardedVideo(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId, string customData)
    {
        CheckSupported();
        MoPubManager.ShowRewardedVideo(adUnitId);
    }

    private static void CheckSupported()
    {
        if (!MoPubSimulation.SdkSupported)
        {
            throw new PlatformNotSupportedException("The MoPub SDK is not supported on this device.");
        }
    }
}

/// <summary>
/// Raises the SDK's events; the simulated network, device and user answer each call on a later frame.
/// </summary>
public static class MoPubManager
{
    public static event Action<string> OnSdkInitalizedEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;
    public static event Action OnConsentDialogLoadedEvent;
    public static event Action<string> OnConsentDialogFailedEvent;
    public static event Action OnConsentDialogShownEvent;
    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;

    private static readonly HashSet<string> _loadedAdUnits = new HashSet<string>();
    private static bool _consentDialogLoaded;

    internal static void InitializeSdk(string adUnitId)
    {
        Host.Later(0f, () => OnSdkInitalizedEvent?.Invoke(adUnitId));
    }

    internal static void LoadConsentDialog()
    {
        Host.Later(0f, () =>
        {
            if (MoPubSimulation.ConsentDialogFails)
            {
                OnConsentDialogFailedEvent?.Invoke("The consent dialog failed to load.");
                return;
            }
            _consentDialogLoaded = true;
            OnConsentDialogLoadedEvent?.Invoke();
        });
    }

    /// <summary>
    /// Shows a loaded dialog once; the user answers on the frame after it is shown.
    /// </summary>
    internal static void ShowConsentDialog()
    {
        if (!_consentDialogLoaded)
        {
            return;
        }
        _consentDialogLoaded = false;
        Host.Later(0f, () =>
        {
            OnConsentDialogShownEvent?.Invoke();
            Host.Later(0f, () =>
            {
                MoPubBase.Consent.Status oldStatus = MoPubSimulation.ConsentStatus;
                MoPubSimulation.ConsentStatus = MoPubSimulation.UserConsentAnswer;
                OnConsentStatusChangedEvent?.Invoke(oldStatus, MoPubSimulation.ConsentStatus, true);
            });
        });
    }

    internal static void RequestRewardedVideo(string adUnitId)
    {
        Host.Later(0f, () =>
        {
            if (MoPubSimulation.NoFill)
            {
                OnRewardedVideoFailedEvent?.Invoke(adUnitId, "No fill.");
                return;
            }
            _loadedAdUnits.Add(adUnitId);
            OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
            if (MoPubSimulation.ExpiresAfterSeconds > 0f)
            {
                Host.Later(MoPubSimulation.ExpiresAfterSeconds, () =>
                {
                    if (_loadedAdUnits.Remove(adUnitId))
                    {
                        OnRewardedVideoExpiredEvent?.Invoke(adUnitId);
                    }
                });
            }
        });
    }

    /// <summary>
    /// Plays a loaded ad: shown, then on the next frame the reward and the close.
    /// </summary>
    internal static void ShowRewardedVideo(string adUnitId)
    {
        Host.Later(0f, () =>
        {
            if (!_loadedAdUnits.Remove(adUnitId) || MoPubSimulation.FailToPlay)
            {
                OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, "The rewarded video failed to play.");
                return;
            }
            OnRewardedVideoShownEvent?.Invoke(adUnitId);
            Host.Later(0f, () =>
            {
                OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "reward", 1f);
                OnRewardedVideoClosedEvent?.Invoke(adUnitId);
            });
        });
    }
}
