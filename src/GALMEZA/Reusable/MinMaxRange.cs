/*
 * Field attribute holding a float range, with a random pick inside it and a readable text form.
 */
using System;
using UnityEngine;

namespace GALMEZA.Reusable
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxRange : PropertyAttribute
    {
        public float MinValue;
        public float MaxValue;

        /// <summary>
        /// Stores both bounds as given, without ordering them.
        /// </summary>
        public MinMaxRange(float min, float max)
        {
            this.MaxValue = max;
            this.MinValue = min;
        }

        public float GetRandomValue()
        {
            // Uses the float Random.Range, so both ends can be returned.
            return UnityEngine.Random.Range(this.MinValue, this.MaxValue);
        }

        public override string ToString()
        {
            return string.Format("MinMaxRange: [MinValue = {0}; MaxValue = {1}]", this.MinValue, this.MaxValue);
        }
    }
}
