/*
 * Serializable float range that can test membership, pick a random value and map a value to a 0..1
 * fraction.
 */
using System;

using UnityEngine;

namespace GALMEZA.Reusable
{
    [Serializable]
    public class RangedFloat
    {
        public float MinValue;
        /// <summary>
        /// Without explicit bounds the range is 0 to infinity.
        /// </summary>
        public float MaxValue = float.PositiveInfinity;

        public RangedFloat()
        {
        }

        public RangedFloat(float minValue, float maxValue)
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        public float RandomValue
        {
            get
            {
                return UnityEngine.Random.Range(this.MinValue, this.MaxValue);
            }
        }

        public bool RangeContains(float value)
        {
            // Both ends count as inside.
            return !(value < this.MinValue) && !(value > this.MaxValue);
        }

        public float Percents(float value)
        {
            // With min 10 and max 20, a value of 15 gives 0.5, and 25 is clamped to 1.
            return Mathf.Clamp((value - this.MinValue) / (this.MaxValue - this.MinValue), 0f, 1f);
        }
    }
}
