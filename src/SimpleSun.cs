/*
 * Sun component that, unless Override is set, rotates SunTransform from day-progress curves,
 * copies that pose onto a Unity light, and samples a gradient for the sun colour.
 * UpdateShaderProperties then publishes the light direction and colour as globals. With Override
 * set, the light's own orientation supplies the direction and the colour is no longer updated.
 */
using GALMEZA.Portable.Singletons;
using UnityEngine;

public class SimpleSun : AbstractWeatherComponent
{
    [SerializeField]
    private Gradient _lightGradient;

    [SerializeField]
    private Color _sunColor;

    public Transform SunTransform;

    [SerializeField]
    private Light _unityLight;

    public AnimationCurve m_SunPhaseX;

    public AnimationCurve m_SunPhaseY;

    public AnimationCurve m_SunPhaseZ;

    [SerializeField]
    private Vector4 _lightVector;

    [SerializeField]
    private bool Override;

    public override void UpdateComponent(float dayProgress)
    {
        if (Override)
        {
            // The override path reads the direction from the light and skips the position and
            // colour updates.
            _lightVector.x = _unityLight.transform.forward.x;
            _lightVector.y = _unityLight.transform.forward.y;
            _lightVector.z = _unityLight.transform.forward.z;
            _lightVector *= -1f;
            return;
        }

        CalculateSunPosition(dayProgress);
        CalculateSunColor(dayProgress);
    }

    /// <summary>
    /// Calculates sun position depending on day time progress.
    /// </summary>
    public void CalculateSunPosition(float dayProgress)
    {
        // Curves return Euler angles in degrees: X sets pitch, Y sets yaw, and Z stays 0.
        Vector3 rotation = Vector3.right * m_SunPhaseX.Evaluate(dayProgress);
        rotation += Vector3.up * m_SunPhaseY.Evaluate(dayProgress);

        SunTransform.rotation = Quaternion.Euler(rotation);
        // Offsets the sun one unit against its forward direction.
        SunTransform.localPosition = -SunTransform.forward;

        // The Unity light is optional; when one is assigned it copies the sun's world pose.
        if (_unityLight)
        {
            _unityLight.transform.position = SunTransform.position;
            _unityLight.transform.rotation = SunTransform.rotation;
        }
    }

    /// <summary>
    /// Grabs lerp value from gradient and applt it to the sun material property.
    /// </summary>
    public void CalculateSunColor(float dayProgress)
    {
        _sunColor = _lightGradient.Evaluate(dayProgress);
    }

    private void OnValidate()
    {
        UpdateShaderProperties();
    }

    public override void UpdateShaderProperties()
    {
        if (!Override)
        {
            _lightVector.x = SunTransform.forward.x;
            _lightVector.y = SunTransform.forward.y;
            _lightVector.z = SunTransform.forward.z;
            // Negated so the vector points toward the sun; a sun facing straight down, (0,-1,0),
            // gives (0,1,0) in xyz.
            _lightVector *= -1f;
        }

        // Written by name on every call, whereas the colours need the cached IDs from
        // ShaderProperties.
        Shader.SetGlobalVector("_LightVector", _lightVector);
        if(ShaderProperties.Instance)
        {
            Shader.SetGlobalColor(ShaderProperties.Instance.ID_PG_LightColor, _sunColor);
            Shader.SetGlobalColor(ShaderProperties.Instance.ID_SunCloudColor, _sunColor);
        }
    }
}
