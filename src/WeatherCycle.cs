using UnityEngine;

/// <summary>
/// The weather scene's driver: advances the day progress (0 to 1) each frame and updates the weather
/// components (SimpleWeather, SimpleSun) and their shader properties with it.
/// </summary>
public class WeatherCycle : MonoBehaviour
{
    public AbstractWeatherComponent[] Components;

    public float DayLengthSeconds = 600;

    [Range(0, 1)]
    public float DayProgress;

    private void Update()
    {
        DayProgress = (DayProgress + Time.deltaTime / DayLengthSeconds) % 1f;
        foreach (var component in Components)
        {
            component.UpdateComponent(DayProgress);
            component.UpdateShaderProperties();
        }
    }
}
