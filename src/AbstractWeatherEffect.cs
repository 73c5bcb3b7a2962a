/// <summary>
/// Weather effect base that adds the weather type each effect fades toward, assigned by
/// SimpleWeather, and a fade time for each effect.
/// </summary>
public abstract class AbstractWeatherEffect : AbstractWeatherComponent
{
    public SimpleWeather.WeatherType WeatherType;

    public abstract override void UpdateComponent(float dayProgress);
    public abstract override void UpdateShaderProperties();

    [UnityEngine.Header("Fade Time In Seconds")]
    public float FadeTime = 1f;
}
