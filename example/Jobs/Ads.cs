/*
 * Runs scripted ad scenarios against a scene built by hand and prints a state line after each
 * step. BuildAdsScene creates the AdvertiseManager, a watch-video button whose click goes to
 * AdvertiseCaller.Call, a no-ads button carrying NoAdsUIDisabler, and an ErrorDialog whose private
 * fields are filled through EngineHost.SetField. Ads loads the wallet, builds the scene inside
 * EngineHost.Build and steps once. It then picks a scenario from its first argument and mixes
 * button presses, RequestAds calls and changes to Appodeal.NoFill. Away fakes a stretch of time
 * outside the app by moving the manager's recorded pause time back between a pause and a resume.
 */
using System;
using GALMEZA.Plugins.Advertise.Appodeal;
using UnityEngine;
using UnityEngine.UI;
using Appodeal = AppodealAds.Unity.Api.Appodeal;

public static partial class Jobs
{
    /// <summary>The objects of a scene with ads: the manager, a "watch video" button with its
    /// AdvertiseCaller, the no-ads button (hidden while ads are off) and the error dialog.</summary>
    public class AdsScene
    {
        /// <summary>
        /// BuildAdsScene fills every field. The scenarios press the buttons and read the no-ads
        /// button and the dialog objects to build their state lines.
        /// </summary>
        public AdvertiseManager Manager;
        public AdvertiseCaller Caller;
        public Button WatchButton;
        public GameObject NoAdsButton;
        public ErrorDialog Dialog;
        public GameObject DialogPanel;
        public Text DialogText;
        public Button DialogClose;
    }

    /// <summary>Builds the ads scene (call inside EngineHost.Build); the caller asks for the given types.</summary>
    public static AdsScene BuildAdsScene(AdvertiseTypes[] types, RewardTypes reward)
    {
        var s = new AdsScene();
        s.Manager = new GameObject("AdvertiseManager").AddComponent<AdvertiseManager>();

        s.WatchButton = new GameObject("WatchVideo").AddComponent<Button>();
        // The caller sits on the button's own object, and the listener added below routes each
        // press to Call.
        s.Caller = s.WatchButton.gameObject.AddComponent<AdvertiseCaller>();
        // These are private fields set by reflection, so the names must match the component's own
        // spelling, _avalible included.
        EngineHost.SetField(s.Caller, "_avalible", types);
        EngineHost.SetField(s.Caller, "_reward", reward);
        s.WatchButton.onClick.AddListener(s.Caller.Call);

        // The object is created with a Button, like the real no-ads button. NoAdsUIDisabler on it
        // controls whether it stays active, and the state line reads that as activeSelf.
        s.NoAdsButton = new GameObject("NoAdsButton", typeof(Button));
        s.NoAdsButton.AddComponent<NoAdsUIDisabler>();

        s.Dialog = new GameObject("ErrorDialog").AddComponent<ErrorDialog>();
        s.DialogPanel = new GameObject("Panel");
        // The panel is a child of the dialog and holds the message and the close button. Passing
        // false keeps each child's local layout when it is reparented.
        s.DialogPanel.transform.SetParent(s.Dialog.transform, false);
        s.DialogText = new GameObject("Message").AddComponent<Text>();
        s.DialogText.transform.SetParent(s.DialogPanel.transform, false);
        s.DialogClose = new GameObject("Close").AddComponent<Button>();
        s.DialogClose.transform.SetParent(s.DialogPanel.transform, false);
        // The panel starts inactive, so the state line prints "hidden" until ErrorDialog turns it
        // on.
        s.DialogPanel.SetActive(false);
        // These wire the three private references ErrorDialog uses. They can only run after the
        // panel, text and button exist.
        EngineHost.SetField(s.Dialog, "_panel", s.DialogPanel);
        EngineHost.SetField(s.Dialog, "_message", s.DialogText);
        EngineHost.SetField(s.Dialog, "_closeButton", s.DialogClose);
        return s;
    }

    /// <summary>ads &lt;reward|onload|error|off|resume&gt;: see README.</summary>
    public static void Ads(string[] args)
    {
        // The mode is lowercased so matching ignores case. With no argument, the job runs the
        // reward scenario.
        string mode = args.Length > 0 ? args[0].ToLowerInvariant() : "reward";
        // The wallet is loaded before the scene is built, so the SOFT balance in the first state
        // line comes from stored data.
        Wallet.Load();
        AdsScene s = null;
        // s is assigned inside the lambda and captured by the state printer below. It stays null
        // until Build runs the lambda.
        EngineHost.Build(() => s = BuildAdsScene(new[] { AdvertiseTypes.REWARDED_VIDEO }, RewardTypes.Soft));
        AdListener.OnAdShow += () => Console.WriteLine("> AdListener.OnAdShow");
        EngineHost.Step();
        // The state line puts the in-memory IsAdsDisabled next to the stored PlayerPrefs value
        // (default 0), so the two can be compared. It lists CountAdsToShow for each listener by
        // type name and prints the dialog text only while the panel is active.
        Action state = () => Console.WriteLine(
            $"> wallet SOFT={Wallet.GetCurrency("SOFT")} queued reward={RewardedAdListener.HaveRewardCallback()} " +
            $"pending shows={string.Join(",", Array.ConvertAll(AdvertiseManager.AdsListeners, l => l.GetType().Name + ":" + l.CountAdsToShow))} " +
            $"ads disabled={AdvertiseManager.IsAdsDisabled} (stored {SafePlayerPrefs.GetInt(AdvertiseManager.IS_ADS_DISABLED_KEY, 0)}) " +
            $"no-ads button shown={s.NoAdsButton.activeSelf} dialog={(s.DialogPanel.activeSelf ? "\"" + s.DialogText.text + "\"" : "hidden")}");
        Action<string> say = text => Console.WriteLine("== " + text);
        state();
        switch (mode)
        {
            // Every press is followed by a state line, so each press's effect on the SOFT balance
            // and the queued reward can be read separately. NoFill is switched on only for the
            // fourth press.
            case "reward":
                say("press watch video (an ad is loaded)");
                s.WatchButton.Press(); state();
                say("press watch video (the ad was used up)");
                s.WatchButton.Press(); state();
                say("press watch video again (now loaded)");
                s.WatchButton.Press(); state();
                say("the networks have no fill; press watch video");
                Appodeal.NoFill = true;
                s.WatchButton.Press(); state();
                break;
            case "onload":
                say("RequestAds(INTERSTITIAL, ShowOnLoad) with an ad loaded");
                s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad); state();
                say("no fill: RequestAds(INTERSTITIAL, ShowOnLoad) twice");
                Appodeal.NoFill = true;
                // Two no-fill requests are made back to back with a single print after them, so
                // the listener's CountAdsToShow shows how many shows have piled up.
                s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad);
                s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad); state();
                say("fill again: RequestAds(INTERSTITIAL, JustCache) loads one ad");
                Appodeal.NoFill = false;
                // Fill is restored before this call so the load can succeed. Any pending shows
                // left by the two requests above appear in the next state line.
                s.Manager.RequestAds(Appodeal.INTERSTITIAL); state();
                break;
            case "error":
                say("RequestAds(REWARDED_VIDEO, ShowError) with an ad loaded");
                // The first request uses the ad loaded at start. The second finds none loaded,
                // which is the case ShowError covers, and the state line prints the dialog text if
                // the panel opened.
                s.Manager.RequestAds(Appodeal.REWARDED_VIDEO, AdvertiseManager.ShowFailBehavior.ShowError); state();
                say("RequestAds(REWARDED_VIDEO, ShowError) with none loaded");
                s.Manager.RequestAds(Appodeal.REWARDED_VIDEO, AdvertiseManager.ShowFailBehavior.ShowError); state();
                say("press the dialog's close button");
                // The close goes through the button wired into _closeButton, so the next line
                // shows whether that path hides the panel.
                s.DialogClose.Press(); state();
                break;
            case "off":
                say("no fill: RequestAds(INTERSTITIAL, ShowOnLoad) twice (the first shows the ad loaded at start)");
                Appodeal.NoFill = true;
                s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad);
                s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad); state();
                Appodeal.NoFill = false;
                say("AdvertiseManager.IsAdsDisabled = true");
                // Only the static property is set here. The state line then shows whether the
                // stored PlayerPrefs value and the no-ads button followed it.
                AdvertiseManager.IsAdsDisabled = true; state();
                say("RequestAds(INTERSTITIAL, ShowOnLoad) while off");
                s.Manager.RequestAds(Appodeal.INTERSTITIAL, AdvertiseManager.ShowFailBehavior.ShowOnLoad); state();
                say("press watch video while off");
                s.WatchButton.Press(); state();
                say("AdvertiseManager.IsAdsDisabled = false");
                AdvertiseManager.IsAdsDisabled = false; state();
                break;
            case "resume":
                say("away for 71 s");
                Away(71);
                // After coming back, the engine runs 3.1 s so that anything the manager does on
                // resume has time to happen before the state is printed.
                EngineHost.Run(3.1f); state();
                say("away for 71 s again, within 5 minutes");
                // A second identical absence right after the first shows whether the manager
                // treats a repeat return differently.
                Away(71);
                EngineHost.Run(3.1f); state();
                break;
            default:
                Console.WriteLine("usage: ads <reward|onload|error|off|resume>");
                break;
        }
        // NoFill is static and would otherwise carry into later jobs, so it is cleared whichever
        // case ran, default included.
        Appodeal.NoFill = false;
    }

    /// <summary>The player leaves the app and comes back after the given seconds of wall-clock time
    /// (the pause time the manager noted is moved back by that much).</summary>
    public static void Away(double seconds)
    {
        // The order matters. The pause records _pauseDateTime, the shift must come before the app
        // resumes, and focus follows the unpause as it would on a device.
        EngineHost.ApplicationPause(true);
        var manager = AdvertiseManager.Instance;
        // With seconds = 71, a recorded pause time t becomes t minus 71 s, so on resume the
        // elapsed time since the pause reads 71 s longer.
        EngineHost.SetField(manager, "_pauseDateTime", ((DateTime)EngineHost.GetField(manager, "_pauseDateTime")).AddSeconds(-seconds));
        EngineHost.ApplicationPause(false);
        EngineHost.ApplicationFocus(true);
    }
}
