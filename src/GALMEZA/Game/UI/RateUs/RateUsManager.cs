/*
 * Decides when to open the rating window, loaded additively as the RateUsWindow scene. The
 * player's answer is kept in PlayerPrefs, and only None and Later keep the window available; then
 * each scene load checks whether a cooldown of COOLDOWN_TIME minutes has run out. The cooldown
 * lives in memory only: it starts when TimeManager first reports ready and restarts through
 * AddTimer.
 */
using System;
using GALMEZA.Portable.Singletons;
using GALMEZA.Services.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using GALMEZA.Reusable.SceneLoader;

namespace GALMEZA.Game.UI.RateUs
{
    public sealed class RateUsManager : SingletonMonoBehaviour<RateUsManager>
    {
        const string WINDOW_STATE_KEY = "RateUsWindowState";
        
        const double COOLDOWN_TIME = 6; // in minutes

        [SerializeField]
        DateTime _cooldownTime;
        
        [SerializeField]
        bool _isInited;
        /// <summary>
        /// Read lazily because TimeManager may not be ready yet; the first read after it is sets
        /// the first cooldown, so the window cannot appear within six minutes of that.
        /// </summary>
        private bool IsInited
        {
            get
            {
                if (!_isInited && TimeManager.IsInited)
                {
                    _cooldownTime = TimeManager.CurrentDateTime.AddMinutes(COOLDOWN_TIME);
                    _isInited = true;
                    Debug.Log("[RateUsManager] -> Inited");
                }
                return _isInited;
            }
        }

        public bool IsAvailable
        {
            get
            {
                var result = false;

                switch (_windowState)
                {
                    case RateUsState.None:
                    case RateUsState.Later:
                        result = IsCooldowned();
                        break;
                    case RateUsState.No:
                        result = false;
                        break;
                    case RateUsState.Yes:
                        result = false;
                        break;
                }
                return result;
            }
        }

        RateUsState _windowState
        {
            // The answer is read from PlayerPrefs on every access, so it survives restarts; 0 is
            // used when nothing is stored.
            get { return (RateUsState) PlayerPrefs.GetInt(WINDOW_STATE_KEY, 0); }
            set { PlayerPrefs.SetInt(WINDOW_STATE_KEY, (int) value); }
        }

        void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoadedHandler;
        }

        void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoadedHandler;
        }

        /// <summary>
        /// Every scene load but the window's own is a chance to show the window once cooldown has
        /// passed.
        /// </summary>
        void OnSceneLoadedHandler(Scene scene, LoadSceneMode loadMode)
        {
            if (IsInited && scene.name != "RateUsWindow")
                Show();
        }

        public void Show()
        {
            if (IsAvailable && IsCooldowned())
            {
                AnalyticsService.SendPage("RateUs", "None", true);
                SceneLoader.Instance.LoadScene("RateUsWindow", LoadSceneMode.Additive, null);
            }
        }

        public void Hide()
        {
            SceneManager.UnloadSceneAsync("RateUsWindow");
        }

        /// <summary>
        /// Reports the answer to analytics, then stores it; Yes or No makes IsAvailable false from
        /// then on.
        /// </summary>
        public void SetState(RateUsState state)
        {
            AnalyticsService.SendEvent("RateUs", state.ToString(), "0", GA_ContentGroup.None);
            _windowState = state;
        }

        public void AddTimer()
        {
            _cooldownTime = TimeManager.CurrentDateTime.AddMinutes(COOLDOWN_TIME);
        }

        private bool IsCooldowned()
        {
            return IsInited && DateTime.Compare(TimeManager.CurrentDateTime, _cooldownTime) > 0;
        }
    }
}
