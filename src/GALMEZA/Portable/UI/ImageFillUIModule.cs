/*
 * Sets the fill amount and tint of one serialized Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Portable.UI
{
    /// <summary>
    /// A slot's fill bar.
    /// </summary>
    public class ImageFillUIModule : MonoBehaviour
    {
        [SerializeField]
        Image _fillImage;

        /// <summary>
        /// Unity clamps the value to the 0 to 1 range, and the fill shows only on an Image of type
        /// Filled.
        /// </summary>
        public void SetFill(float fill) => _fillImage.fillAmount = fill;
        public void SetFillColor(Color color) => _fillImage.color = color;
    }
}
