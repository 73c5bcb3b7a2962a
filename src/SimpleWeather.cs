/*
 * Directs the weather. Each play-mode update advances a timer and ticks every effect. Once the
 * timer passes RandomizeSeconds, a weighted random type is drawn and assigned to all effects,
 * which then fade toward it. Reset sets equal weights in PercentsPair, and shader updates are
 * forwarded to every effect.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SimpleWeather : AbstractWeatherComponent
{
    public Transform CameraTransform;

    public AbstractWeatherEffect[] WeaterEffects;

    public WeatherPercents[] PercentsPair;
    
    public float RandomizeSeconds = 300;

    /// <summary>
    /// Starts equal to RandomizeSeconds, so the first update that adds any time triggers a draw.
    /// </summary>
    public float CurrentSeconds = 300;

    public float FadeTime = 5;

    [ContextMenu("Set Fade Time")]
    public void SetFadeTime()
    {
        // Copies the shared fade time into every effect.
        foreach (AbstractWeatherEffect weatherEffect in WeaterEffects)
        {
            weatherEffect.FadeTime = FadeTime;
        }
    }

    [ContextMenu("Init")]
    public void Reset ()
    {
        var names = System.Enum.GetNames(typeof(WeatherType));
        PercentsPair = new WeatherPercents[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Gives every type an equal weight; five types each get 0.2.
            PercentsPair[i] = new WeatherPercents((WeatherType)System.Enum.Parse(typeof(WeatherType), names[i]), 1f / names.Length);
        }
    }

    [ContextMenu("Randomize Weather")]
    public WeatherType RandomizeWeather()
    {
        var result =  WeatherType.Clear;
        float rnd = Random.value;
        float totalPercents = 0;
        for (int i = 0; i < PercentsPair.Length; i++)
        {
            totalPercents += PercentsPair[i].Percents;

        }
        // Same cumulative scheme as Extensions.RandomWithPercants; an empty array or all-zero
        // weights leave the result Clear.
        rnd *= totalPercents;
        totalPercents = 0;
        for (int i = 0; i < PercentsPair.Length; i++)
        {
            totalPercents += PercentsPair[i].Percents;
            if (rnd < totalPercents)
            {
                result = PercentsPair[i].Type;
                Debug.Log(result);
                break;
            }
        }
        return result;
    }

    public override void UpdateComponent(float dayProgress)
    {
        // Does nothing outside play mode.
        if (!Application.isPlaying)
        {
            return;
        }

        CurrentSeconds += Time.deltaTime;
        foreach (AbstractWeatherEffect weatherComponent in WeaterEffects)
        {
            if (weatherComponent)
            {
                weatherComponent.UpdateComponent(dayProgress);
            }
        }

        // Effects were already ticked above with the old type, so a new type takes effect from the
        // next update.
        if (CurrentSeconds > RandomizeSeconds)
        {
            var weather = RandomizeWeather();
            foreach (AbstractWeatherEffect weatherComponent in WeaterEffects)
            {
                weatherComponent.WeatherType = weather;
            }
            // Keeps the overshoot so intervals do not drift: 301.5 with an interval of 300 leaves
            // 1.5.
            CurrentSeconds %= RandomizeSeconds;
        }
    }

    public override void UpdateShaderProperties()
    {
        foreach (var weatherComponent in WeaterEffects)
        {
            weatherComponent.UpdateShaderProperties();
        }
    }

    /// <summary>
    /// The effects' switches cover exactly these members and throw on anything else, so adding a
    /// member needs a new case in each of them.
    /// </summary>
    public enum WeatherType
    {
        Clear,
        Cloudy,
        LightRain,
        HeavyRain,
        Foggy
    }

    [Serializable]
    public class WeatherPercents
    {
        [SerializeField]
        public WeatherType Type;
        [SerializeField]
        public float Percents;

        public WeatherPercents(WeatherType type, float percents)
        {
            Type = type;
            Percents = percents;
        }
    }
}
