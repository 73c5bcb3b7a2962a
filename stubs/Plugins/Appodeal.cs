// Stand-in for the Appodeal ads plug-in: no network, no real ads; cache loads the requested types at once,
// show plays the listener's callbacks and uses the ad up.
using System.Linq;
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded();
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoFinished();
        void onNonSkippableVideoClosed(bool finished);
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed(bool finished);
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int REWARDED_VIDEO = 128;
        public const int NON_SKIPPABLE_VIDEO = 256;

        static readonly int[] Types = { REWARDED_VIDEO, NON_SKIPPABLE_VIDEO, INTERSTITIAL };
        const int RewardAmount = 1;
        const string RewardName = "reward";

        static int _initialized, _loaded;
        static IInterstitialAdListener _interstitial;
        static INonSkippableVideoAdListener _nonSkippable;
        static IRewardedVideoAdListener _rewarded;

        /// <summary>Stand-in only: the host makes the ad networks have no ad to fill (loads fail).</summary>
        public static bool NoFill { get; set; }

        /// <summary>
        /// Only records the types as initialized and ignores appKey, whereas the real SDK starts
        /// its ad networks with that key here.
        /// </summary>
        public static void initialize(string appKey, int adTypes) => _initialized |= adTypes;
        public static void disableNetwork(string network) => Debug.Log("[Appodeal] network disabled: " + network);
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) => _interstitial = listener;
        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) => _nonSkippable = listener;
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => _rewarded = listener;
        public static void onResume() { }

        static bool Has(int mask, int type) => (mask & type) == type;

        /// <summary>Loads each requested type that was initialized; its listener hears loaded (or failed).</summary>
        public static void cache(int adTypes)
        {
            foreach (int type in Types.Where(t => Has(adTypes, t)))
            {
                if (!Has(_initialized, type))
                {
                    Debug.LogError("[Appodeal] cache before initialize: " + type);
                    continue;
                }
                // Loading happens at once and the listener hears the result inside this call,
                // unlike the real SDK, where a load ends later over the network.
                if (NoFill) _loaded &= ~type; else _loaded |= type;
                switch (type)
                {
                    case INTERSTITIAL:
                        if (NoFill) _interstitial?.onInterstitialFailedToLoad(); else _interstitial?.onInterstitialLoaded(false);
                        break;
                    case NON_SKIPPABLE_VIDEO:
                        if (NoFill) _nonSkippable?.onNonSkippableVideoFailedToLoad(); else _nonSkippable?.onNonSkippableVideoLoaded();
                        break;
                    default:
                        if (NoFill) _rewarded?.onRewardedVideoFailedToLoad(); else _rewarded?.onRewardedVideoLoaded();
                        break;
                }
            }
        }

        public static bool isLoaded(int adTypes) => Types.Any(t => Has(adTypes, t) && Has(_loaded, t));

        /// <summary>Shows the first loaded of the requested types; the player watches it to its end.</summary>
        public static bool show(int adTypes)
        {
            int type = Types.FirstOrDefault(t => Has(adTypes, t) && Has(_loaded, t));
            if (type == 0) return false;
            _loaded &= ~type;
            Debug.Log("[Appodeal] show " + type);
            // All of the listener's callbacks fire inside show, and the reward is always 1
            // "reward"; in the real SDK they come while the ad plays and the reward is the one set
            // for the app.
            switch (type)
            {
                case INTERSTITIAL:
                    _interstitial?.onInterstitialShown();
                    _interstitial?.onInterstitialClosed();
                    break;
                case NON_SKIPPABLE_VIDEO:
                    _nonSkippable?.onNonSkippableVideoShown();
                    _nonSkippable?.onNonSkippableVideoFinished();
                    _nonSkippable?.onNonSkippableVideoClosed(true);
                    break;
                default:
                    _rewarded?.onRewardedVideoShown();
                    _rewarded?.onRewardedVideoFinished(RewardAmount, RewardName);
                    _rewarded?.onRewardedVideoClosed(true);
                    break;
            }
            return true;
        }
    }
}
