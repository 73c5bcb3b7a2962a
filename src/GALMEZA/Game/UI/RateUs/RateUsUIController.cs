/*
 * Button handlers for the rating window: each records the player's answer with RateUsManager and
 * then unloads the window. Yes also opens this app's Play Store page, built from
 * Application.identifier, and Later restarts the cooldown before hiding.
 */
using GALMEZA.Portable.Singletons;
using UnityEngine;

namespace GALMEZA.Game.UI.RateUs
{
    public sealed class RateUsUIController : MonoBehaviour
    {
        public string APP_URL
        {
            get { return string.Format("https://play.google.com/store/apps/details?id={0}", Application.identifier); }
        }

        private void RedirectToStore()
        {
            Debug.Log("APP_URL: " + APP_URL);
            AndroidNativeUtility.OpenAppRatingPage(APP_URL);
        }

        public void Btn_Yes()
        {
            SingletonMonoBehaviour<RateUsManager>.Instance.SetState(RateUsState.Yes);
            RedirectToStore();
            SingletonMonoBehaviour<RateUsManager>.Instance.Hide();
        }

        public void Btn_No()
        {
            SingletonMonoBehaviour<RateUsManager>.Instance.SetState(RateUsState.No);
            SingletonMonoBehaviour<RateUsManager>.Instance.Hide();
        }

        /// <summary>
        /// AddTimer pushes the next chance COOLDOWN_TIME minutes ahead, since Later keeps the
        /// window available.
        /// </summary>
        public void Btn_Later()
        {
            SingletonMonoBehaviour<RateUsManager>.Instance.SetState(RateUsState.Later);
            SingletonMonoBehaviour<RateUsManager>.Instance.AddTimer();
            SingletonMonoBehaviour<RateUsManager>.Instance.Hide();
        }
    }
}
