/*
 * Holds a float clamped between MinValue and MaxValue from RangedFloat, raising events as it
 * changes or reaches a bound.
 */
using System;
using UnityEngine;

namespace GALMEZA.Reusable
{
    [Serializable]
    public class RangedFloatValue : RangedFloat
    {
        [SerializeField]
        private float _currentValue;

        public event Action OnBecomeMax = () => { };
        public event Action OnBecomeMin = () => { };
        public event Action<float> OnValueChange;
        
        public RangedFloatValue()
        {}
        
        public RangedFloatValue(float minValue, float maxValue, float currentValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            CurrentValue = currentValue;
        }

        public float CurrentValue
        {
            get { return _currentValue; }
            // OnValueChange fires only on a real change, but OnBecomeMin or OnBecomeMax fires on
            // every assignment landing on a bound, even a repeated one; when Min equals Max only
            // OnBecomeMin fires.
            set
            {
                var newValue = Mathf.Clamp(value, MinValue, MaxValue);
                if (_currentValue != newValue)
                {
                    _currentValue = newValue;
                    if (OnValueChange != null)
                        OnValueChange(_currentValue);
                }
                
                if (_currentValue == MinValue)
                    OnBecomeMin();
                else if (_currentValue == MaxValue)
                    OnBecomeMax();
            }
        }

        /// <summary>
        /// Wraps by MaxValue before clamping: with Max 360 and current 350, adding 20 gives 370 %
        /// 360 = 10. A negative sum stays negative under % and clamps to MinValue.
        /// </summary>
        public void AddUnclamped(float value)
        {
            value = (value + CurrentValue) % MaxValue;
            CurrentValue = value;
        }

        public void SetValues(float minValue = 0, float maxValue = float.PositiveInfinity, float currentValue = 0)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            CurrentValue = currentValue;
        }

        public float Percents
        {
            get { return (_currentValue - MinValue) / (MaxValue - MinValue); }
            set { CurrentValue = MinValue + (MaxValue - MinValue) * value; }
        }

        /// <summary>
        /// Writes the field directly, so no events fire.
        /// </summary>
        public void SetCurrentToMax()
        {
            _currentValue = MaxValue;
        }
    }
}
