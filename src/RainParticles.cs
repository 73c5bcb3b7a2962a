/*
 * Rain effect that eases emission rate and particle start colour toward the target for the current
 * weather type. Each frame covers deltaTime/FadeTime of the remaining gap.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class RainParticles : AbstractWeatherParticles
{
    /// <summary>
    /// Fills the serialized references when the component is added or reset in the editor.
    /// </summary>
    public void Reset()
    {
        _particleSystem = GetComponent<ParticleSystem>();
        _emitor = _particleSystem.emission;
        _main = _particleSystem.main;
    }

    public void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
        _emitor = _particleSystem.emission;
        _main = _particleSystem.main;
    }

    public override void UpdateComponent(float dayProgress)
    {
        // Does nothing until a particle system is assigned.
        if (_particleSystem == null)
        {
            return;
        }
        // Fetches the modules again each update; writes made through them reach the particle
        // system.
        _emitor = _particleSystem.emission;
        _main = _particleSystem.main;
        switch (WeatherType)
        {
            case SimpleWeather.WeatherType.Clear:
                // With FadeTime 1 and a 0.02 s frame, the rate loses 2% of its current value per
                // frame, so it approaches zero without reaching it.
                _emitor.rateOverTimeMultiplier = Mathf.Lerp(_emitor.rateOverTimeMultiplier, 0f, Time.deltaTime / FadeTime);
                _main.startColor = Color.Lerp(_main.startColor.color, Color.clear, Time.deltaTime / FadeTime);
                break;
            case SimpleWeather.WeatherType.Cloudy:
                _emitor.rateOverTimeMultiplier = Mathf.Lerp(_emitor.rateOverTimeMultiplier, 0f, Time.deltaTime / FadeTime);
                _main.startColor = Color.Lerp(_main.startColor.color, Color.clear, Time.deltaTime / FadeTime);
                break;
            case SimpleWeather.WeatherType.LightRain:
                // In rain and fog the rate jumps at once; only the colour fades.
                _emitor.rateOverTimeMultiplier = 25;
                // The target is white at alpha 0.3, because only the alpha of black is non-zero;
                // heavy rain targets alpha 0.5.
                _main.startColor = Color.Lerp(_main.startColor.color, Color.white - Color.black * 0.7f, Time.deltaTime / FadeTime);
                break;
            case SimpleWeather.WeatherType.HeavyRain:
                _emitor.rateOverTimeMultiplier = 50;
                _main.startColor = Color.Lerp(_main.startColor.color, Color.white - Color.black * 0.5f, Time.deltaTime / FadeTime);
                break;
            case SimpleWeather.WeatherType.Foggy:
                _emitor.rateOverTimeMultiplier = 25;
                _main.startColor = Color.Lerp(_main.startColor.color, Color.clear, Time.deltaTime / FadeTime);
                break;
            default:
                // Any weather value not listed above throws.
                throw new ArgumentOutOfRangeException();
        }
    }
    public override void UpdateShaderProperties() { }
}
