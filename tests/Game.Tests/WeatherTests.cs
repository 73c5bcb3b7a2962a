/*
 * Checks that SimpleWeather moves its cloud effect toward heavy rain and copies the result to
 * shader globals. It also checks that RandomizeWeather picks only weighted types and falls back to
 * Clear when no weights are given.
 */
using GALMEZA.Reusable;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeatherTests : GameTest
    {
        /// <summary>
        /// Weights Clear at 0 and the given type at 1, so only that type can be chosen.
        /// </summary>
        static SimpleWeather.WeatherPercents[] Only(SimpleWeather.WeatherType type) => new[]
        {
            new SimpleWeather.WeatherPercents(SimpleWeather.WeatherType.Clear, 0),
            new SimpleWeather.WeatherPercents(type, 1),
        };

        [Fact]
        public void HeavyRainMovesTheCloudsAndReachesTheShaderGlobals()
        {
            SimpleWeather weather = null;
            EngineHost.Build(() => weather = Jobs.BuildWeatherScene(randomizeSeconds: 1, dayLengthSeconds: 60));
            weather.PercentsPair = Only(SimpleWeather.WeatherType.HeavyRain);
            var clouds = (SimpleClouds)weather.WeaterEffects[0];

            // Runs twenty seconds in 0.1 second steps. Density and brightness are then checked
            // within ranges rather than against exact values.
            EngineHost.Run(20, 0.1f);

            Assert.Equal(SimpleWeather.WeatherType.HeavyRain, clouds.WeatherType);
            Assert.InRange(clouds.Parameters.Density, 1.9f, 2f);
            Assert.InRange(clouds.Parameters.Brightness, 0.2f, 0.3f);
            Assert.Equal(clouds.Parameters.Density, Shader.GetGlobalFloat("TOD_CloudDensity"));
            Assert.Equal(clouds.Parameters.Sharpness, Shader.GetGlobalFloat("TOD_CloudSharpness"));
            var rain = weather.WeaterEffects[1].GetComponent<ParticleSystem>();
            // Heavy rain sets the rain particle emission rate to 50.
            Assert.Equal(50, rain.emission.rateOverTimeMultiplier);
        }

        [Fact]
        public void RandomizeWeatherFollowsTheWeightsAndFallsBackToClear()
        {
            var weather = new GameObject().AddComponent<SimpleWeather>();
            weather.PercentsPair = Only(SimpleWeather.WeatherType.Foggy);
            for (int i = 0; i < 20; i++)
                Assert.Equal(SimpleWeather.WeatherType.Foggy, weather.RandomizeWeather());

            weather.PercentsPair = new SimpleWeather.WeatherPercents[0];
            Assert.Equal(SimpleWeather.WeatherType.Clear, weather.RandomizeWeather());
        }
    }
}
