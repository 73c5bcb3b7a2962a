/*
 * Abstract storm effect that sets emission rates instantly for each weather type, with no fading:
 * 0 for clear or cloudy, 25 for light rain, 50 for heavy rain, 10 for fog.
 */
using System;
using UnityEngine;

public abstract class StormParticles : AbstractWeatherParticles
{
    public override void UpdateComponent(float dayProgress)
    {
        // Relies on _emitor already holding the emission module, since this class never fetches
        // it.
        switch (WeatherType)
        {
            case SimpleWeather.WeatherType.Clear:
                _emitor.rateOverTimeMultiplier = 0f;
                break;
            case SimpleWeather.WeatherType.Cloudy:
                _emitor.rateOverTimeMultiplier = 0f;
                break;
            case SimpleWeather.WeatherType.LightRain:
                _emitor.rateOverTimeMultiplier = 25;
                break;
            case SimpleWeather.WeatherType.HeavyRain:
                _emitor.rateOverTimeMultiplier = 50;
                break;
            case SimpleWeather.WeatherType.Foggy:
                _emitor.rateOverTimeMultiplier = 10;
                break;
            default:
                // Any weather value not listed above throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    public override void UpdateShaderProperties() { }
}
