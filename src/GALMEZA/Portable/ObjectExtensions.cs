using UnityEngine;

namespace GALMEZA.Portable
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The icon of an item: the sprite in Resources at "Icons/" and the item's name.
        /// </summary>
        public static Sprite ToSprite(this string itemName)
        {
            return Resources.Load<Sprite>("Icons/" + itemName);
        }

        public static void SetLayerRecursive(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
                child.gameObject.SetLayerRecursive(layer);
        }
    }
}
