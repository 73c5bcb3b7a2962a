/*
 * Drives the ad manager through a scene built by Jobs.BuildAdsScene with one rewarded-video button
 * paying soft currency, and checks payouts, queued shows, the ads-off switch and the interstitial
 * shown on coming back. The static Appodeal.NoFill flag decides whether ads fail to load; tests
 * set it around their steps and Dispose puts it back to false. Ad shows are counted through
 * AdListener.OnAdShow and every log line is kept, so tests can count exact messages such as
 * "Interstitial opened". Both handlers are on static events, so the constructor adds them and
 * Dispose removes the same delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Plugins.Advertise.Appodeal;
using UnityEngine;
using Xunit;
using Appodeal = AppodealAds.Unity.Api.Appodeal;

namespace Game.Tests
{
    public class AdsTests : GameTest
    {
        readonly List<string> _log = new List<string>();
        int _adShows;
        /// <summary>
        /// Kept in a field so Dispose can remove the very delegate the constructor added; a fresh
        /// lambda would not match, and the handler would stay on the static event.
        /// </summary>
        readonly Action _onAdShow;
        Jobs.AdsScene _s;

        public AdsTests()
        {
            // Loads the saved wallet before any test reads or pays currency; the first test calls
            // it again later to check that a payout was written out.
            Wallet.Load();
            _onAdShow = () => _adShows++;
            AdListener.OnAdShow += _onAdShow;
            Application.logMessageReceived += Log;
        }

        void Log(string text, string stack, LogType type) => _log.Add(text);
        /// <summary>
        /// Counts whole-line matches only, so a message with extra text around it is not counted.
        /// </summary>
        int Count(string line) => _log.Count(l => l == line);

        /// <summary>
        /// NoFill holds only while the scene is built, so a noFill build starts with no ad loaded,
        /// and later requests see fill again unless the test sets the flag itself. The Step then
        /// lets the built objects run one frame before the test acts.
        /// </summary>
        void Build(bool noFill = false)
        {
            Appodeal.NoFill = noFill;
            EngineHost.Build(() => _s = Jobs.BuildAdsScene(new[] { AdvertiseTypes.REWARDED_VIDEO }, RewardTypes.Soft));
            Appodeal.NoFill = false;
            EngineHost.Step();
        }

        public override void Dispose()
        {
            Appodeal.NoFill = false;
            AdListener.OnAdShow -= _onAdShow;
            Application.logMessageReceived -= Log;
            // Goes through AdvertiseManager.Instance rather than _s.Manager because the ads-off
            // test destroys _s.Manager and builds another manager.
            UnityEngine.Object.DestroyImmediate(AdvertiseManager.Instance.gameObject);
            base.Dispose();
        }

        [Fact]
        public void RewardedVideoPaysOnceAndAFailedLoadDropsTheQueuedReward()
        {
            Build();
            _s.WatchButton.Press();
            // One press shows one ad and pays 100 SOFT at once, with no reward callback left
            // waiting; reloading the wallet still gives 100, so the payout was saved.
            Assert.Equal(100, Wallet.GetCurrency("SOFT"));
            Assert.Equal(1, _adShows);
            Assert.False(RewardedAdListener.HaveRewardCallback());
            Wallet.Load();
            Assert.Equal(100, Wallet.GetCurrency("SOFT"));

            // With no fill the press cannot show an ad; the reward is dropped rather than kept for
            // a later ad, and the balance stays at 100.
            Appodeal.NoFill = true;
            _s.WatchButton.Press();
            Assert.False(RewardedAdListener.HaveRewardCallback());
            Assert.Equal(100, Wallet.GetCurrency("SOFT"));
        }

        [Fact]
        public void ShowOnLoadCountsOnItsListenerAndShowErrorOpensTheDialog()
        {
            Build(noFill: true);
            Appodeal.NoFill = true;
            // Each ShowOnLoad request that finds no ad adds one to the third listener's
            // CountAdsToShow, so two requests give {0, 0, 2}.
            _s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad);
            _s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad);
            Assert.Equal(new[] { 0, 0, 2 }, AdvertiseManager.AdsListeners.Select(l => l.CountAdsToShow));
            // A rewarded request with ShowError opens the dialog panel with RewardNotReady instead
            // of queuing a show.
            _s.Manager.RequestAds(Appodeal.REWARDED_VIDEO, AdvertiseManager.ShowFailBehavior.ShowError);
            Assert.True(_s.DialogPanel.activeSelf);
            Assert.Equal("RewardNotReady", _s.DialogText.text);

            Appodeal.NoFill = false;
            // Once ads fill, one request opens a single interstitial and the two waiting shows are
            // cleared rather than each opening another.
            _s.Manager.RequestAds(Appodeal.INTERSTITIAL);
            Assert.Equal(1, Count("Interstitial opened"));
            Assert.Equal(0, AdvertiseManager.AdsListeners[2].CountAdsToShow);
        }

        [Fact]
        public void AdsOffIsStoredHidesTheButtonAndLetsOnlyAWaitingRewardThrough()
        {
            var changes = new List<bool>();
            Action<bool> onChange = changes.Add;
            AdvertiseManager.OnAdsDisableChange += onChange;
            Build();
            _s.Manager.RequestAds(Appodeal.INTERSTITIAL);
            Appodeal.NoFill = true;
            _s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad);
            Appodeal.NoFill = false;

            // Turning ads off writes 1 under the stored key, hides the no-ads button and clears
            // the waiting interstitial, yet a rewarded video still plays and pays.
            AdvertiseManager.IsAdsDisabled = true;
            Assert.Equal(1, SafePlayerPrefs.GetInt(AdvertiseManager.IS_ADS_DISABLED_KEY, 0));
            Assert.False(_s.NoAdsButton.activeSelf);
            Assert.Equal(0, AdvertiseManager.AdsListeners[2].CountAdsToShow);
            _s.WatchButton.Press();
            Assert.Equal(100, Wallet.GetCurrency("SOFT"));

            AdvertiseManager.IsAdsDisabled = false;
            Assert.True(_s.NoAdsButton.activeSelf);
            AdvertiseManager.OnAdsDisableChange -= onChange;
            // OnAdsDisableChange fired once per change, true then false.
            Assert.Equal(new[] { true, false }, changes);

            // The next launch, after an earlier run turned ads off.
            SafePlayerPrefs.SetInt(AdvertiseManager.IS_ADS_DISABLED_KEY, 1);
            // A new manager built after the old one is destroyed reads the stored key on start, as
            // it would on a fresh launch.
            UnityEngine.Object.DestroyImmediate(_s.Manager.gameObject);
            EngineHost.Build(() => new GameObject().AddComponent<AdvertiseManager>());
            Assert.True(AdvertiseManager.IsAdsDisabled);
        }

        [Fact]
        public void ComingBackAfterLongerThanInactiveTimeShowsOneInterstitialIn5Minutes()
        {
            Build();
            // After the time away, the interstitial opens between 2.9 and 3.1 seconds later, not
            // at once.
            Jobs.Away(71);
            EngineHost.Run(2.9f);
            Assert.Equal(0, Count("Interstitial opened"));
            EngineHost.Run(0.2f);
            Assert.Equal(1, Count("Interstitial opened"));

            // Neither this direct request nor a second return opens another interstitial: the
            // count stays at 1.
            _s.Manager.RequestAds(Appodeal.INTERSTITIAL);
            Jobs.Away(71);
            EngineHost.Run(3.1f);
            Assert.Equal(1, Count("Interstitial opened"));
        }

        [Fact]
        public void TwoCallsBeforeAPayoutGiveTwoRewards()
        {
            Build(noFill: true);
            // The build left no ad loaded, so the first press pays nothing yet; the second press
            // pays 200, the first call's waiting reward plus its own.
            _s.WatchButton.Press();
            Assert.Equal(0, Wallet.GetCurrency("SOFT"));
            _s.WatchButton.Press();
            Assert.Equal(200, Wallet.GetCurrency("SOFT"));
        }

        [Fact]
        public void AnInterstitialOnlyRequestIsIgnoredWhileAdsAreOff()
        {
            Build();
            AdvertiseManager.IsAdsDisabled = true;
            // With ads off, an interstitial-only ShowOnLoad request neither opens an ad nor queues
            // one.
            _s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad);
            Assert.Equal(0, Count("Interstitial opened"));
            Assert.Equal(0, AdvertiseManager.AdsListeners[2].CountAdsToShow);
        }
    }
}
