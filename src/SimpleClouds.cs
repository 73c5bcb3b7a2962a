/*
 * Cloud effect that takes its tint from a gradient sampled at day progress and eases density,
 * sharpness and brightness toward per-weather targets. UpdateShaderProperties then writes these
 * values as global shader properties using the IDs in ShaderProperties. Inspector edits are pushed
 * immediately through OnValidate.
 */
using System;
using GALMEZA.Portable.Singletons;
using UnityEngine;

public class SimpleClouds : AbstractWeatherEffect
{
    [SerializeField]
    private Gradient m_CloudsGradient;

    [SerializeField]
    private Color m_CloudsColor = Color.gray;

    public CloudParameters Parameters;

    private void OnValidate()
    {
        UpdateShaderProperties();
    }

    public override void UpdateComponent(float dayProgress)
    {
        // Colour follows the time of day directly, without fading.
        m_CloudsColor = m_CloudsGradient.Evaluate(dayProgress);

        switch (WeatherType)
        {
            case SimpleWeather.WeatherType.Clear:
                // Each frame covers deltaTime/FadeTime of the remaining gap; density 2 with
                // FadeTime 1 and a 0.1 s frame gives Lerp(2, 1, 0.1) = 1.9.
                Parameters.Density = Mathf.Lerp(Parameters.Density, 1f, Time.deltaTime / FadeTime);
                Parameters.Sharpness = Mathf.Lerp(Parameters.Sharpness, 5f, Time.deltaTime / FadeTime);
                Parameters.Brightness = Mathf.Lerp(Parameters.Brightness, 1f, Time.deltaTime / FadeTime);
                break;
            case SimpleWeather.WeatherType.Cloudy:
                Parameters.Sharpness = Mathf.Lerp(Parameters.Sharpness, 2f, Time.deltaTime / FadeTime);
                Parameters.Density = Mathf.Lerp(Parameters.Density, 2f, Time.deltaTime / FadeTime);
                Parameters.Brightness = Mathf.Lerp(Parameters.Brightness, 0.75f, Time.deltaTime / FadeTime);
                break;
            case SimpleWeather.WeatherType.LightRain:
                Parameters.Sharpness = Mathf.Lerp(Parameters.Sharpness, 0.75f, Time.deltaTime / FadeTime);
                Parameters.Density = Mathf.Lerp(Parameters.Density, 1f, Time.deltaTime / FadeTime);
                Parameters.Brightness = Mathf.Lerp(Parameters.Brightness, 0.2f, Time.deltaTime / FadeTime);
                break;
            case SimpleWeather.WeatherType.HeavyRain:
                Parameters.Sharpness = Mathf.Lerp(Parameters.Sharpness, 0.35f, Time.deltaTime / FadeTime);
                Parameters.Brightness = Mathf.Lerp(Parameters.Brightness, 0.2f, Time.deltaTime / FadeTime);
                Parameters.Density = Mathf.Lerp(Parameters.Density, 2f, Time.deltaTime / FadeTime);
                break;
            // Fog leaves all parameters at their current values.
            case SimpleWeather.WeatherType.Foggy:
                break;
            default:
                // Any weather value not listed above throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    public override void UpdateShaderProperties()
    {
        // Skipped while no ShaderProperties instance exists, which can happen when OnValidate runs
        // in the editor.
        if (ShaderProperties.Instance)
        {
            Shader.SetGlobalFloat(ShaderProperties.Instance.ID_CloudDensity, Parameters.Density);
            Shader.SetGlobalFloat(ShaderProperties.Instance.ID_CloudSharpness, Parameters.Sharpness);
            // Brightness scales every channel, alpha included, and the moon cloud colour gets the
            // same value.
            Shader.SetGlobalColor(ShaderProperties.Instance.ID_CloudColor, m_CloudsColor * Parameters.Brightness);
            Shader.SetGlobalColor(ShaderProperties.Instance.ID_MoonCloudColor, m_CloudsColor * Parameters.Brightness);
        }
    }

    [Serializable]
    public class CloudParameters
    {
        [Tooltip("Density of the clouds.")]
        [TOD_Range(0f, 5f)]
        public float Density = 1f;

        [Tooltip("Sharpness of the clouds.")]
        [TOD_Min(0f)]
        public float Sharpness = 3f;

        [Tooltip("Brightness of the clouds.")]
        [TOD_Min(0f)]
        public float Brightness = 1f;

        [Tooltip("Scale of the first cloud layer.")]
        public Vector2 Scale1 = new Vector2(3f, 3f);

        [Tooltip("Scale of the second cloud layer.")]
        public Vector2 Scale2 = new Vector2(7f, 7f);
    }
}
