/*
 * Runs rewarded video ads through the MoPub SDK on Android and reports their progress to listeners
 * through C# events. Initialize subscribes handlers to MoPubManager events and starts the SDK once
 * per process; the SDK's init callback loads plugins for both ad units and raises
 * adManagerInitialized. Each unit moves through three lists: a request puts it in _loadingAds, the
 * loaded callback moves it to _loadedAds, and expiry, close or a play failure take it out again. A
 * show for a unit that has not loaded goes to _queuedAds and plays when its load arrives. A
 * request made before GDPR consent is resolved is parked and replayed by the consent callbacks,
 * and any SDK exception turns ads off for the instance.
 */
using System.Collections.Generic;
using System;
using SoltaVex.FarmingGame.UI;
using SoltaVex.Core;
using SoltaVex.Engine;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.PlayerID;

namespace SoltaVex.FarmingGame
{
	public class AdManager : IAdManager, IAppSubSystem
	{
		/// <summary>
		/// Used to start the SDK and as the unit picked whenever a public method gets a null
		/// adUnitId.
		/// </summary>
		private const string DEFAULT_AD_UNIT = "<mopub-default-ad-unit-id>";
		/// <summary>
		/// Passed as both the latitude and the longitude argument of every rewarded video request.
		/// </summary>
		private const int DEFAULT_LATITUDE_LONGITUDE = 99999;
		
		/// <summary>
		/// Static, so it outlives any one AdManager: InitializeSdk runs again only while no earlier
		/// call has completed, even after Dispose or on a new instance.
		/// </summary>
		private static bool _adsInitialized = false;
		
		public delegate void AdManagerInitializedDelegate();
		public delegate void AdRequestSucceededDelegate(string adUnitId);
		public delegate void AdRequestFailedDelegate(string adUnitId);
		public delegate void RewardedAdPlaySucceededDelegate(string adUnitId);
		public delegate void RewardedAdPlayFailedDelegate(string adUnitId);
		
		public event AdManagerInitializedDelegate adManagerInitialized;
		public event AdRequestSucceededDelegate adRequestSucceeded;
		public event AdRequestFailedDelegate adRequestFailed;
		public event RewardedAdPlaySucceededDelegate rewardedAdPlaySucceeded;
		public event RewardedAdPlayFailedDelegate rewardedAdPlayFailed;
		
		/// <summary>
		/// Units whose rewarded video plugins are loaded once the SDK reports that it is
		/// initialized.
		/// </summary>
		private readonly string[] _adUnits = new string[]
		{
			DEFAULT_AD_UNIT,
			"<mopub-second-ad-unit-id>"
		};
		/// <summary>
		/// Units whose video has loaded and has not since expired, closed or failed to play; only
		/// these are shown at once by ShowRewardedVideo.
		/// </summary>
		private List<string> _loadedAds = new List<string>();
		/// <summary>
		/// Units with a request in flight; RequestRewardedVideo returns early for a unit listed
		/// here, so one unit is not requested twice at the same time.
		/// </summary>
		private List<string> _loadingAds = new List<string>();
		/// <summary>
		/// Units a show was asked for before they loaded; OnRewardedVideoLoaded plays them, and a
		/// load failure for any unit clears the whole list.
		/// </summary>
		private List<string> _queuedAds = new List<string>();
		
		/// <summary>
		/// Starts true and is only ever set to false, when an SDK call throws; nothing in the class
		/// sets it back.
		/// </summary>
		private bool _adsSupported = true;
		
		// EEA/GDPR consent form related fields
		private GDPRConsentState _gdprConsentState;
		/// <summary>
		/// Holds at most one unit, so a second request during the consent flow overwrites the
		/// first.
		/// </summary>
		private string _adRequestedWhenGDPRConsentFlowStarted;

	    public bool adsSupported
	    {
	        get { return _adsSupported; }
	    }
	    
	    public bool adsInitialized
	    {
		    get { return _adsInitialized; }
	    }

	    /// <summary>
	    /// Each call subscribes every handler again, and += does not remove duplicates, so each
	    /// call should be matched by one Dispose before Initialize is called again.
	    /// </summary>
	    public virtual void Initialize()
		{
			if (adsSupported)
			{
				try
				{
					// Event handling
					MoPubManager.OnSdkInitalizedEvent += OnSdkInitialized;
					MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
					MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
					MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpired;
					MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
					MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
					MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
					MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
					MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplication;
					
					MoPubManager.OnConsentDialogLoadedEvent += OnConsentDialogLoaded;
					MoPubManager.OnConsentDialogFailedEvent += OnConsentDialogFailed;
					MoPubManager.OnConsentDialogShownEvent += OnConsentDialogShown;
					MoPubManager.OnConsentStatusChangedEvent += OnConsentStatusChanged;
					
					// Initializing
					if (!_adsInitialized)
					{
						var sdkConfiguration = new MoPubBase.SdkConfiguration { AdUnitId = DEFAULT_AD_UNIT };
						MoPubAndroid.InitializeSdk(sdkConfiguration);
						_adsInitialized = true;
					}
					
					// The returned value is not used here; RequestRewardedVideo reads the ID again
					// and skips the request while it is null.
					PlayerID.GetAdvertisingID();
				}
				catch (Exception)
				{
					// An exception from subscribing, initializing or the ID lookup turns ads off
					// for this instance.
					Debug.Log("A problem with MoPub has been detected. Disabling ads.");
					_adsSupported = false;
				}
			}
		}
	    
	    /// <summary>
	    /// Removes the handlers Initialize added and drops loaded and queued units; _loadingAds,
	    /// the consent state and the static init flag are left as they are.
	    /// </summary>
	    public virtual void Dispose()
	    {
		    MoPubManager.OnSdkInitalizedEvent -= OnSdkInitialized;
		    MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoLoaded;
		    MoPubManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailed;
		    MoPubManager.OnRewardedVideoExpiredEvent -= OnRewardedVideoExpired;
		    MoPubManager.OnRewardedVideoShownEvent -= OnRewardedVideoShown;
		    MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlay;
		    MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedReward;
		    MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosed;
		    MoPubManager.OnRewardedVideoLeavingApplicationEvent -= OnRewardedVideoLeavingApplication;
		    
		    MoPubManager.OnConsentDialogLoadedEvent -= OnConsentDialogLoaded;
		    MoPubManager.OnConsentDialogFailedEvent -= OnConsentDialogFailed;
		    MoPubManager.OnConsentDialogShownEvent -= OnConsentDialogShown;
		    MoPubManager.OnConsentStatusChangedEvent -= OnConsentStatusChanged;

            _loadedAds.Clear();
            _queuedAds.Clear();
	    }

		public void ForceGDPRApplicable()
		{
			MoPubAndroid.ForceGdprApplicable();
		}

	    /// <summary>
	    /// True only when the SDK answers that GDPR applies, with a null answer counting as no, and
	    /// the consent status is still Unknown.
	    /// </summary>
	    public bool NeedsGDPRConsentFlow()
	    {
		    bool? isGDPRApplicable = MoPubAndroid.IsGdprApplicable;
		    return isGDPRApplicable.HasValue && 
		           isGDPRApplicable == true && 
		           MoPubAndroid.CurrentConsentStatus == MoPubBase.Consent.Status.Unknown;
		}
	    
	    /// <summary>
	    /// Sets the next consent state: when GDPR applies and the SDK says a dialog should show, it
	    /// starts loading the dialog and waits in LoadingDialog; every other answer, including a
	    /// null applicability, ends the flow as Finished. The early return while a dialog is
	    /// loading keeps it from being loaded twice.
	    /// </summary>
	    private void EnforceGDPRIfNecessary()
	    {
		    if (!adsSupported)
		    {
			    return;
		    }

		    if (_gdprConsentState == GDPRConsentState.LoadingDialog)
		    {
			    return;
		    }

			// Enforce EEA/GDPR consent form flow
		    bool? isGDPRApplicable = MoPubAndroid.IsGdprApplicable;
		    if (isGDPRApplicable.HasValue)
		    {
			    if (isGDPRApplicable.Value)
			    {
				    if (MoPubAndroid.ShouldShowConsentDialog)
				    {
					    _gdprConsentState = GDPRConsentState.LoadingDialog;
					    MoPubAndroid.LoadConsentDialog();
				    }
				    else
				    {
					    _gdprConsentState = GDPRConsentState.Finished;
				    }
			    }
			    else
			    {
				    _gdprConsentState = GDPRConsentState.Finished;
			    }
		    }
		    else
		    {
			    _gdprConsentState = GDPRConsentState.Finished;
		    }
	    }
	    
	    /// <summary>
	    /// A request goes ahead only when the unit is neither loading nor loaded, ads are on and an
	    /// advertising ID exists. Trace of a first call with state None where GDPR does not apply:
	    /// the unit is parked, the state becomes Finished, RequestAdDelayedByGDPRConsentFlow calls
	    /// this method again, and that inner call passes the consent check and sends the request.
	    /// </summary>
	    public void RequestRewardedVideo(string adUnitId = null)
		{
	        if (adUnitId == null)
	        {
		        adUnitId = DEFAULT_AD_UNIT;
	        }
	        
            if(_loadingAds.Contains(adUnitId))
            {
                return;
            }
	        
			if(adsSupported && PlayerID.GetAdvertisingID() != null && !_loadedAds.Contains(adUnitId))
			{
                Debug.Log("Requesting rewarded video");
				// Enforce EEA/GDPR flow if needed
				if (_gdprConsentState != GDPRConsentState.Finished)
				{
					// While consent is unresolved the request is parked instead of sent;
					// OnConsentDialogFailed or OnConsentStatusChanged replays it later.
					_adRequestedWhenGDPRConsentFlowStarted = adUnitId;
					EnforceGDPRIfNecessary();
					// A flow that finished at once, with no dialog, lets the stored request go ahead now
					if (_gdprConsentState == GDPRConsentState.Finished)
					{
						RequestAdDelayedByGDPRConsentFlow();
					}
					return;
				}
				
				try
				{
				    // Add to loading ads
				    _loadingAds.Add(adUnitId);
                    // The unit was marked loading on the line above, so a repeat request returns
                    // at the _loadingAds check until the loaded or failed callback removes it; the
                    // advertising ID is read again for the request.
                    MoPubAndroid.RequestRewardedVideo(adUnitId, null, null, null, DEFAULT_LATITUDE_LONGITUDE, DEFAULT_LATITUDE_LONGITUDE, PlayerID.GetAdvertisingID());
				}
				catch(Exception)
				{
					Debug.Log("A problem with MoPub has been detected. Disabling ads.");
					_adsSupported = false;
				}
			}
		}
		
		/// <summary>
		/// Plays a loaded unit at once; otherwise it queues the unit once, without requesting it,
		/// so it plays when a load started elsewhere arrives.
		/// </summary>
		public void ShowRewardedVideo(string adUnitId = null)
		{
	        if (adUnitId == null)
	        {
		        adUnitId = DEFAULT_AD_UNIT;
	        }
	        
			if(adsSupported)
			{
			    Debug.Log("Attempting to show rewarded video: " + adUnitId);
				if(_loadedAds.Contains(adUnitId))
				{
					try
					{
						MoPubAndroid.ShowRewardedVideo(adUnitId, null);
						
						// This runs inside the try, so a failure while reading the current offer's
						// award data also turns ads off.
						AwardData awardData = AppManagerGame.playerInfo.adOfferManager.currentAdOffer.awardData;
						// The payload joins the award quantity and item with an underscore, for
						// example 5 and coins give 5_coins.
						Mentor.Instance.SendEvent(new MentorUIEvent("videoAdStarted", "MoPub", awardData.quantity + "_" + awardData.item));
						
					}
					catch(Exception)
					{
						Debug.Log("A problem with MoPub has been detected. Disabling ads.");
						_adsSupported = false;
					}
				}
				else
				{
				    if (!_queuedAds.Contains(adUnitId))
				    {
				        _queuedAds.Add(adUnitId);
				    }
				}
			}

			// Checked again instead of using an else, so a show that threw just above also reaches
			// this dialog.
			if (!adsSupported)
			{
				DialogUtil.ShowDialog(new GenericDialogParams
				{
					titleTextId = "DEFAULT_ERROR_TITLE",
					contentTextId = "Ads are not currently supported on this device.",
					buttonTextId = "OK"
				});
			}
		}
	    
	    /// <summary>
	    /// Reports only what the loaded callback recorded, so a unit that is loading or queued
	    /// returns false.
	    /// </summary>
	    public bool IsRewardedVideoLoaded(string adUnitId = null)
	    {
	        if (adUnitId == null)
	        {
		        adUnitId = DEFAULT_AD_UNIT;
	        }

	        return _loadedAds.Contains(adUnitId);
	    }

	    /// <summary>
	    /// The adUnitId argument is ignored; plugins load for every unit in _adUnits before
	    /// listeners hear that the manager is ready.
	    /// </summary>
	    protected void OnSdkInitialized(string adUnitId)
		{
			MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_adUnits);
			
			if (adManagerInitialized != null)
			{
				adManagerInitialized();
			}
		}
	    
		protected void OnRewardedVideoLoaded(string adUnitId)
		{
            Debug.Log("Rewarded video loaded: " + adUnitId);
		    
		    // Remove from loading ads list
            _loadingAds.Remove(adUnitId);
            
		    // Add ad to loaded ads list
            _loadedAds.Add(adUnitId);
            
            // Determine if that ad was previously queued to play
            if (_queuedAds.Contains(adUnitId))
            {
                // The unit is in _loadedAds by now, so ShowRewardedVideo plays it instead of
                // queuing it again; the queue entry is removed afterwards.
                ShowRewardedVideo(adUnitId);
                _queuedAds.Remove(adUnitId);
            }

            if (adRequestSucceeded != null)
			{
				adRequestSucceeded(adUnitId);
			}
		}
	    
		/// <summary>
		/// A load failure for one unit clears the queue for every unit and shows one dialog, but
		/// only when something was queued; the unit leaves _loadingAds so it can be requested
		/// again.
		/// </summary>
		protected void OnRewardedVideoFailed(string adUnitId, string errorMsg)
		{
            _loadingAds.Remove(adUnitId);
		    if (_queuedAds.Count > 0)
		    {
                DialogUtil.ShowDialog(new GenericDialogParams
                    {
                        titleTextId = "DEFAULT_ERROR_TITLE",
                        contentTextId = "NO_ADS_AVAILABLE",
                        buttonTextId = "OK"
                    });
                _queuedAds.Clear();
		    }
            Debug.Log("Rewarded video loading failed: " + errorMsg);
			if (adRequestFailed != null)
			{
				adRequestFailed(adUnitId);
			}
		}

		/// <summary>
		/// An expired unit must be requested again before IsRewardedVideoLoaded reports it or a
		/// show plays it.
		/// </summary>
		protected void OnRewardedVideoExpired(string adUnitId)
		{
			_loadedAds.Remove(adUnitId);
		}
	    
		protected void OnRewardedVideoShown(string adUnitId)
		{
            
		}
		
		protected void OnRewardedVideoFailedToPlay(string adUnitId, string error)
		{
		    DialogUtil.ShowDialog(new GenericDialogParams
			{
				titleTextId = "DEFAULT_ERROR_TITLE",
				contentTextId = "NO_ADS_AVAILABLE",
				buttonTextId = "OK"
			});
            Debug.Log("Rewarded video failed to play: " + adUnitId);
			// The unit can no longer be shown, so it must be requested again before the next show.
			_loadedAds.Remove(adUnitId);
			if (rewardedAdPlayFailed != null)
			{
				rewardedAdPlayFailed(adUnitId);
			}
		}
		
		/// <summary>
		/// Success is reported on the reward callback, not when the video closes; label and amount
		/// are not passed on.
		/// </summary>
		protected void OnRewardedVideoReceivedReward(string adUnitId, string label, float amount)
		{
            Debug.Log("Rewarded video reward received");
			if (rewardedAdPlaySucceeded != null)
			{
				rewardedAdPlaySucceeded(adUnitId);
			}
		}
		
		/// <summary>
		/// Sends the same award payload as videoAdStarted, then drops the unit so each loaded video
		/// is shown once before a new request is needed.
		/// </summary>
		protected void OnRewardedVideoClosed(string adUnitId)
		{
			AwardData awardData = AppManagerGame.playerInfo.adOfferManager.currentAdOffer.awardData;
			Mentor.Instance.SendEvent(new MentorUIEvent("videoAdComplete", "MoPub", awardData.quantity + "_" + awardData.item));
			_loadedAds.Remove(adUnitId);
		}
		
		protected void OnRewardedVideoLeavingApplication(string adUnitId)
		{
	        
		}

		protected void OnConsentDialogLoaded()
		{
			// The state stays LoadingDialog until the dialog is shown or fails.
			MoPubAndroid.ShowConsentDialog();
		}

		protected void OnConsentDialogFailed(string error)
		{
			// A dialog that fails ends the flow, and the parked request is sent right away.
			_gdprConsentState = GDPRConsentState.Finished;
			RequestAdDelayedByGDPRConsentFlow();
		}

		protected void OnConsentDialogShown()
		{
			// Ends the flow without replaying the parked request; that waits for
			// OnConsentStatusChanged.
			_gdprConsentState = GDPRConsentState.Finished;
		}

		protected void OnConsentStatusChanged(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool success)
		{
			// Replays the parked request whatever the old and new status or the success flag.
			RequestAdDelayedByGDPRConsentFlow();
		}

		// Allow ads to be requested after EEA/GDPR consent form flow is finished
		private void RequestAdDelayedByGDPRConsentFlow()
		{
			// The first callback that reaches here sends the parked request, and later callbacks
			// find the field cleared and do nothing.
			if (_adRequestedWhenGDPRConsentFlowStarted != null)
			{
				RequestRewardedVideo(_adRequestedWhenGDPRConsentFlowStarted);
				_adRequestedWhenGDPRConsentFlowStarted = null;
			}
		}

		/// <summary>
		/// None is the starting value, so the first request that passes the other checks runs the
		/// consent check; LoadingDialog stops a second dialog load, and Finished lets requests go
		/// straight to the SDK.
		/// </summary>
		private enum GDPRConsentState
		{
			None,
			LoadingDialog,
			Finished
		}
	}
}
