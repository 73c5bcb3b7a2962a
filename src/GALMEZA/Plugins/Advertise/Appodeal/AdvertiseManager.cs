using AppodealAds.Unity.Api;
using GALMEZA.Portable.Singletons;
using GALMEZA.Services.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Events;

namespace GALMEZA.Plugins.Advertise.Appodeal {
    using Appodeal = AppodealAds.Unity.Api.Appodeal;

    public class AdvertiseManager : AutoSingletonMonoBehaviour<AdvertiseManager> {
        public enum ShowFailBehavior : byte {
            JustCache,
            ShowOnLoad,
            ShowError,
        }

        public event Action OnInitFinished = () => { };

        public const string IS_ADS_DISABLED_KEY = "IS_ADS_DISABLED_KEY";
        public static event Action<bool> OnAdsDisableChange = (bool state) => { };

        public static AdListener[] AdsListeners = new AdListener[] {
            new NonSkippableVideoAdListener(),
            new RewardedAdListener(),
            new InterstitialAdListener(),
    };

        private static bool _isAdsDisabled = false;
        private const bool IS_TEST = false;
        private const int AD_COINS_REWARD = 5;

        [SerializeField] private string appKey = "PLACE KEY HERE";

        private int _availableTypes = Appodeal.NON_SKIPPABLE_VIDEO | Appodeal.REWARDED_VIDEO | Appodeal.INTERSTITIAL;

        private readonly string[] _adsLevels = new string[] {
        "NONE"
    };

        private Action _pauseAds = () => {
            AdvertiseManager.Instance.RequestAds(Appodeal.INTERSTITIAL, ShowFailBehavior.JustCache);
        };

        private const int INACTIVE_SHOW_TIME = 70;
        private DateTime _pauseDateTime;
        private DateTime _showNextTime;

        private IEnumerator _delayIEnumerator;
        private YieldInstruction _delay = new WaitForSeconds(3);
        public static bool IsAdsDisabled {
            get { return _isAdsDisabled; }

            set {
                if (value != _isAdsDisabled) {
                    OnAdsDisableChange(value);
                }

                SafePlayerPrefs.SetInt(IS_ADS_DISABLED_KEY, value ? 1 : 0);
                _isAdsDisabled = value;

                Debug.LogWarning("[AdvertiseManager] IsAdsDisabled: " + _isAdsDisabled);

                if (_isAdsDisabled) {
                    SetActiveListeneers(false);
                }
            }
        }

        
        public override bool DontDestroy {
            get { return true; }
        }
        
        public override void Awake() {
            base.Awake();
            _isAdsDisabled = SafePlayerPrefs.GetInt(IS_ADS_DISABLED_KEY, 0) > 0;
            Initialize();
        }

        //---- Init ----//

        private void Initialize() {
            // With ads off only the rewarded video is set up: a reward waiting still lets it through.
            if (IsAdsDisabled) { _availableTypes = Appodeal.REWARDED_VIDEO; }

            Appodeal.disableNetwork("inmobi");
            Appodeal.disableNetwork("vungle");
            
            Appodeal.initialize(appKey, _availableTypes);
            Appodeal.cache(_availableTypes);

            SetActiveListeneers(true);

            OnInitFinished();
        }

        public static void SetActiveListeneers(bool state) {
            for (int i = 0; i < AdsListeners.Length; i++) {
                AdsListeners[i].Init(state);
            }
        }

        //---- Show Ads On Level ----//
        private void OnEnable() {
            SceneManager.sceneLoaded += SceneLoaded;
        }

        private void OnDisable() {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        private void SceneLoaded(Scene scene, LoadSceneMode mode) {
            if (_adsLevels.Contains(scene.name)) {
                Debug.Log("[AdvertiseManager] -> Show Ads On Scene Load");
#if !UNITY_EDITOR
                RequestAds(Appodeal.REWARDED_VIDEO, ShowFailBehavior.ShowOnLoad);
#endif
            }
        }

        private void OnApplicationPause(bool state) {
            if (state) {
                _pauseDateTime = DateTime.Now;
                return;
            }

            if (_pauseDateTime == new DateTime() || DateTime.Compare(_pauseDateTime, _showNextTime) < 0) {
                Debug.Log("[AdvertiseManager] -> Pause Ads NEXT_TIME Block.");
                return;
            }

            if ((DateTime.Now - _pauseDateTime).TotalSeconds > INACTIVE_SHOW_TIME) {
                if (_delayIEnumerator != null) {
                    StopCoroutine(_delayIEnumerator);
                }

                _showNextTime = DateTime.Now.AddMinutes(5);

                _delayIEnumerator = Delay(_delay, _pauseAds);
                StartCoroutine(_delayIEnumerator);
            }
        }

        IEnumerator Delay(YieldInstruction delay, Action action) {
            yield return delay;

            action.Invoke();
        }

        private void OnApplicationFocus(bool hasFocus) {
            if (hasFocus) {
                Appodeal.onResume();
            }
        }

        private AdListener ListenerByType(int type) {
            for (int i = 0; i < AdsListeners.Length; i++) {
                if ((AdsListeners[i].ListenerType & type) == AdsListeners[i].ListenerType) {
                    return AdsListeners[i];
                }
            }
            return null;
        }

        public void RequestAds(int adTypes, ShowFailBehavior showType = ShowFailBehavior.JustCache) {
            Debug.Log("[AdvertiseManager] Request Ads: " + adTypes + " " + showType);

            if ((adTypes & Appodeal.REWARDED_VIDEO) == 0 || !RewardedAdListener.HaveRewardCallback()) {
                if (IsAdsDisabled) { return; }
            }

            if (Appodeal.isLoaded(adTypes)) {
                AnalyticsService.SendPage("Ads", "CountAdsToShow: 1", true);
                Appodeal.show(adTypes);
            } else {
                switch (showType) {
                    case ShowFailBehavior.ShowError:
                        ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.RewardNotReady, null, null);
                        break;

                    case ShowFailBehavior.ShowOnLoad:
                        ListenerByType(adTypes).CountAdsToShow += 1;
                        break;

                    default:
                        break;
                }

                Appodeal.cache(adTypes);
            }
        }
    }

}
