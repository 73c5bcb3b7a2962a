/*
 * Shows the stamina bar while stamina keeps changing and flashes a tint when a stamina draw fails.
 * It is driven by static events, subscribed in OnEnable and removed in OnDisable. UpdatePercents
 * stamps the time of each change, and PlayerUpdate keeps the panel visible until cooldownTime
 * seconds have passed since the last stamp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Patterns;
using GALMEZA.Game.Person;

namespace GALMEZA.Game.UI
{
    public class StaminaUIController : MonoBehaviour
    {
        [SerializeField]
        Slider _fillImage;

        [SerializeField]
        GameObject _panel;

        public Image tintImage;

        /// <summary>
        /// The average of red and black: (0.5, 0, 0, 1).
        /// </summary>
        public Color _lowColor = (Color.red + Color.black) / 2;

        IEnumerator _drowFailIndication;

        /// <summary>
        /// Starting at float.MinValue keeps the panel hidden until the first stamina change.
        /// </summary>
        float timer = float.MinValue;

        float cooldownTime = 3f;

        public void UpdatePercents(float value)
        {
            timer = Time.time;
            _fillImage.value=value;
        }

        public void OnEnable()
        {
            PlayerStats.OnPlayerUpdate += PlayerUpdate;
            PlayerStaminaManager.OnStaminaPercentsChange += UpdatePercents;
            PlayerStaminaManager.OnStaminaDrowFailed += StartDrowFailIndication;
        }

        public void OnDisable()
        {
            PlayerStats.OnPlayerUpdate -= PlayerUpdate;
            PlayerStaminaManager.OnStaminaPercentsChange -= UpdatePercents;
            PlayerStaminaManager.OnStaminaDrowFailed -= StartDrowFailIndication;
        }

        void StartDrowFailIndication()
        {
            if (!tintImage)
            {
                return;
            }

            // Only one flash runs; further failures are ignored until it clears the field.
            if (_drowFailIndication == null)
            {
                _drowFailIndication = DrowFailIndication();
                StartCoroutine(_drowFailIndication);
            }
        }
        IEnumerator DrowFailIndication()
        {
            var originalColor = tintImage.color;
            tintImage.color = _lowColor;
            // Jumps to _lowColor, then yields Base.ColorFade back toward the original colour with
            // a duration argument of 1.
            yield return Base.ColorFade(tintImage, originalColor, 1f);
            _drowFailIndication = null;
        }

        public void PlayerUpdate()
        {
            if(Time.time > timer + cooldownTime)
            {
                _panel.SetActive(false);
            }
            else
            {
                _panel.SetActive(true);
            }
        }
    }
}
