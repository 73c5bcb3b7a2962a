/*
 * Appodeal callback receivers, one per ad type, that show an ad as soon as it loads if a show was
 * asked for earlier. A show request that finds nothing loaded increments CountAdsToShow;
 * AdvertiseManager.RequestAds does this with ShowOnLoad. The loaded callback then reports the
 * count to analytics, resets it to zero and shows one ad of ListenerType, so several pending
 * requests lead to a single show. Init(true) registers the listener with Appodeal, and Init(false)
 * drops pending shows. The rewarded listener also shares a static OnRewardSuccess event, which
 * runs once per finished video and is cleared after it runs or when loading fails.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using GALMEZA.Services.Analytics;
using System;
using UnityEngine;

namespace GALMEZA.Plugins.Advertise.Appodeal {
    using Appodeal = AppodealAds.Unity.Api.Appodeal;

    public abstract class AdListener : IAdListener {
        /// <summary>
        /// Starts as an empty lambda so it can be invoked without a null check. A rewarded video
        /// calls it both when it is shown on load and when it finishes.
        /// </summary>
        public static Action OnAdShow = () => { };

        /// <summary>
        /// Number of pending shows. Any value above zero leads to exactly one show on the next
        /// load.
        /// </summary>
        public int CountAdsToShow;
        /// <summary>
        /// An Appodeal ad type flag. It is used to show ads, and AdvertiseManager.ListenerByType
        /// uses it to pick the listener whose flag is fully contained in a request mask.
        /// </summary>
        public abstract int ListenerType { get; }

        public abstract void Init(bool state);

        protected void Print(string text) {
            Debug.Log(text);
        }
    }

    public class InterstitialAdListener : AdListener, IInterstitialAdListener {
        //---- IInterstitialAdListener ----//
        public override int ListenerType {
            get { return Appodeal.INTERSTITIAL; }
        }

        public override void Init(bool state) {
            if (state) {
                Appodeal.setInterstitialCallbacks(this);
            } else {
                // Turning off does not unregister the callbacks. It only forgets pending shows, so
                // later loads show nothing until a new ShowOnLoad request arrives.
                CountAdsToShow = 0;
            }
        }

        public void onInterstitialLoaded(bool isPrecache) {
            if (isPrecache) {
                Print("Interstitial loaded isPrecache" + isPrecache);
            }

            Print("Interstitial loaded " + CountAdsToShow);

            if (CountAdsToShow > 0) {
                AnalyticsService.SendPage("Ads", "CountAdsToShow: " + CountAdsToShow, true);

                // Example: three ShowOnLoad requests before a load set the count to 3. The report
                // reads "CountAdsToShow: 3", the count returns to 0, and one ad is shown.
                CountAdsToShow = 0;
                Appodeal.show(ListenerType);

                AdListener.OnAdShow();
            }
        }
        public void onInterstitialFailedToLoad() {
            Print("Interstitial failed");
        }
        public void onInterstitialShown() {
            Print("Interstitial opened");
        }
        public void onInterstitialClosed() {
            Print("Interstitial closed. ");
        }
        public void onInterstitialClicked() {
            Print("Interstitial clicked");
        }
    }

    public class NonSkippableVideoAdListener : AdListener, INonSkippableVideoAdListener {
        //---- INonSkippableVideoAdListener ----//
        public override int ListenerType {
            get { return Appodeal.NON_SKIPPABLE_VIDEO; }
        }

        public override void Init(bool state) {
            if (state) {
                Appodeal.setNonSkippableVideoCallbacks(this);
            } else {
                CountAdsToShow = 0;
            }
        }

        public void onNonSkippableVideoLoaded() {
            Print("Non Skippable Video Loaded " + CountAdsToShow);
            if (CountAdsToShow > 0) {
                AnalyticsService.SendPage("Ads", "CountAdsToShow: " + CountAdsToShow, true);
                CountAdsToShow = 0;
                Appodeal.show(ListenerType);

                AdListener.OnAdShow();
            }
        }
        public void onNonSkippableVideoFailedToLoad() {
            Print("Video failed");
        }
        public void onNonSkippableVideoShown() {
            Print("Video shown");
        }
        public void onNonSkippableVideoClosed(bool finished) {
            Print("Video closed");
        }
        public void onNonSkippableVideoFinished() {
            Print("Video Finished");
        }
    }

    public class RewardedAdListener : AdListener, IRewardedVideoAdListener {
        //---- IRewardedVideoAdListener ----//
        public override void Init(bool state) {
            if (state) {
                Appodeal.setRewardedVideoCallbacks(this);
            } else {
                CountAdsToShow = 0;
            }
        }

        public override int ListenerType {
            get { return Appodeal.REWARDED_VIDEO; }
        }

        public void onRewardedVideoLoaded() {
            Print("Rewarded Video Loaded " + CountAdsToShow);

            if (CountAdsToShow > 0) {
                AnalyticsService.SendPage("Ads", "CountAdsToShow: " + CountAdsToShow, true);
                CountAdsToShow = 0;
                Appodeal.show(ListenerType);

                AdListener.OnAdShow();
            }
        }
        public void onRewardedVideoFailedToLoad() {
            Print("Video failed. Clearing all Callbacks");

            // Dropping every queued reward means callers must subscribe again. Until they do,
            // RequestAds treats rewarded requests like other ads while ads are disabled.
            OnRewardSuccess = null;
        }
        public void onRewardedVideoShown() {
            Print("Video shown");
        }

        /// <summary>
        /// Static, so all callers share one set of pending rewards. AdvertiseCaller adds to it
        /// before requesting an ad.
        /// </summary>
        public static event Action OnRewardSuccess;

        public static bool HaveRewardCallback() {
            // AdvertiseManager.RequestAds lets a rewarded request through while ads are disabled
            // only when this returns true.
            return OnRewardSuccess != null;
        }

        public void onRewardedVideoFinished(int amount, string name) {
            Print("Reward: " + amount + " " + name);

            if (OnRewardSuccess != null) {
                // Every subscribed reward runs once, and then all of them are dropped, so each
                // reward needs a new subscription for each video.
                OnRewardSuccess();

                OnRewardSuccess = null;
            }

            // Runs even when no reward was waiting.
            AdListener.OnAdShow();
        }

        public void onRewardedVideoClosed(bool finished) {
            Print("Video closed");
        }
    }
}
