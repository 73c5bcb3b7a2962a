/*
 * Forwards Show to RateUsManager, so UI events in a scene can trigger the window check.
 */
using GALMEZA.Portable.Singletons;
using UnityEngine;

namespace GALMEZA.Game.UI.RateUs
{
    public class RateUsUIListener : MonoBehaviour
    {
        public void Show()
        {
            SingletonMonoBehaviour<RateUsManager>.Instance.Show();
        }
    }
}
