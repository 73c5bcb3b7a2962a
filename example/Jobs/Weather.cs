/*
 * Runs the weather scene for a chosen number of seconds in 0.1 s engine steps. It prints each
 * weather change, and every 2 seconds it prints the rain rate and the cloud and light shader
 * globals. BuildWeatherScene creates the scene's objects and sets their fields. Weather registers
 * it as the builder of the "Weather" scene, loads that scene and steps once so the builder has run
 * before the returned SimpleWeather is read. Weather then relies on the effect order
 * BuildWeatherScene sets: clouds first, rain second.
 */
using System;
using System.Globalization;
using UnityEngine;

public static partial class Jobs
{
    /// <summary>weather [seconds]: the weather scene (SimpleWeather with SimpleClouds and RainParticles,
    /// SimpleSun, ShaderProperties, WeatherCycle) run for the given seconds, printing each weather change
    /// and the shader globals as they move.</summary>
    public static void Weather(string[] args)
    {
        // Defaults to 30 seconds; an argument is parsed with the invariant culture, so "12.5"
        // means twelve and a half on any machine locale.
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30;
        SimpleWeather weather = null;
        // The lambda assigns weather as a side effect, so weather stays null until the scene is
        // actually built.
        EngineHost.RegisterScene("Weather", () => weather = BuildWeatherScene(randomizeSeconds: 5, dayLengthSeconds: 60));
        UnityEngine.SceneManagement.SceneManager.LoadScene("Weather");
        // Unity finishes a LoadScene call on the next frame, so this step is what runs the
        // builder; before it, weather is still null and the next line would throw.
        EngineHost.Step();
        var effects = weather.WeaterEffects;
        // EmissionModule is a struct, but it reads through to the live particle system, so the
        // rateOverTimeMultiplier printed later is the current rain rate.
        var rain = effects[1].GetComponent<ParticleSystem>().emission;
        // Starts from -1 so that, unless the effects report that value, the first frame prints its
        // weather.
        var last = (SimpleWeather.WeatherType)(-1);
        // t counts simulated time in 0.1 s steps, about 300 of them for the default 30 s; next is
        // the time the following status line is due.
        for (float t = 0, next = 0; t < seconds; t += 0.1f)
        {
            var applied = effects[0].WeatherType; // the weather that this frame's effects apply
            EngineHost.Step(0.1f);
            if (applied != last)
            {
                last = applied;
                Console.WriteLine($"t={t:F1}s weather -> {last}, rain {rain.rateOverTimeMultiplier:F1}/s");
            }
            if (t >= next)
            {
                // Status lines come at t = 0, 2, 4 ... s; because t grows by float steps, a line
                // may print one step after the even second.
                next += 2;
                Console.WriteLine(
                    $"t={t:F1}s rain={rain.rateOverTimeMultiplier:F1}/s density={Shader.GetGlobalFloat("TOD_CloudDensity"):F3} sharpness={Shader.GetGlobalFloat("TOD_CloudSharpness"):F3} " +
                    $"cloud={Shader.GetGlobalColor("TOD_CloudColor")} light={Shader.GetGlobalVector("_LightVector")} sun={Shader.GetGlobalColor("_LightColor")}");
            }
        }
    }

    /// <summary>The objects the weather scene holds, with their serialized fields.</summary>
    public static SimpleWeather BuildWeatherScene(float randomizeSeconds, float dayLengthSeconds)
    {
        new GameObject("ShaderProperties").AddComponent<ShaderProperties>();

        var clouds = new GameObject("Clouds").AddComponent<SimpleClouds>();
        var cloudGradient = new Gradient();
        cloudGradient.SetKeys(
            new[] { new GradientColorKey(new Color(0.2f, 0.2f, 0.3f), 0), new GradientColorKey(Color.white, 0.5f), new GradientColorKey(new Color(0.2f, 0.2f, 0.3f), 1) },
            new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        // The cloud gradient is dark blue-grey at both ends and white at its middle.
        EngineHost.SetField(clouds, "m_CloudsGradient", cloudGradient);
        clouds.Parameters = new SimpleClouds.CloudParameters();
        clouds.FadeTime = 5;

        var rainObject = new GameObject("Rain");
        // The particle system goes on before RainParticles, and Weather later reads it from this
        // object to report the rain rate.
        rainObject.AddComponent<ParticleSystem>();
        var rain = rainObject.AddComponent<RainParticles>();
        rain.FadeTime = 5;

        var weather = new GameObject("Weather").AddComponent<SimpleWeather>();
        // Order matters: Weather reads WeatherType from index 0 and the particle system from index
        // 1.
        weather.WeaterEffects = new AbstractWeatherEffect[] { clouds, rain };
        // Reset runs first, so RandomizeSeconds and CurrentSeconds keep the values set after it,
        // whatever Reset assigns.
        weather.Reset();
        weather.RandomizeSeconds = randomizeSeconds;
        weather.CurrentSeconds = 0;

        var sunObject = new GameObject("Sun");
        var sun = sunObject.AddComponent<SimpleSun>();
        var light = new GameObject("Light").AddComponent<Light>();
        var lightGradient = new Gradient();
        lightGradient.SetKeys(
            new[] { new GradientColorKey(new Color(0.1f, 0.1f, 0.2f), 0), new GradientColorKey(new Color(1f, 0.95f, 0.8f), 0.5f), new GradientColorKey(new Color(0.1f, 0.1f, 0.2f), 1) },
            new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        EngineHost.SetField(sun, "_lightGradient", lightGradient);
        EngineHost.SetField(sun, "_unityLight", light);
        sun.SunTransform = sunObject.transform;
        // Over one day phase (0 to 1) the sun's X angle goes from -90 through 90 at midday to 270,
        // a full turn, while Y turns 0 to 360 and Z stays 0.
        sun.m_SunPhaseX = new AnimationCurve(new Keyframe(0, -90), new Keyframe(0.5f, 90), new Keyframe(1, 270));
        sun.m_SunPhaseY = AnimationCurve.Linear(0, 0, 1, 360);
        sun.m_SunPhaseZ = AnimationCurve.Constant(0, 1, 0);

        var cycle = new GameObject("WeatherCycle").AddComponent<WeatherCycle>();
        // The cycle drives the weather and the sun; with the job's values a day lasts 60 s.
        cycle.Components = new AbstractWeatherComponent[] { weather, sun };
        cycle.DayLengthSeconds = dayLengthSeconds;
        return weather;
    }
}
