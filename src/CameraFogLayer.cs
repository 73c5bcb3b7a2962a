/*
 * Switches scene fog on or off for this camera only, setting RenderSettings.fog before it renders
 * and restoring the previous value after.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFogLayer : MonoBehaviour
{
    public bool EnableFog = true;
    private bool _previousFogState;

    void OnPreRender()
    {
        _previousFogState = RenderSettings.fog;
        RenderSettings.fog = EnableFog;
    }

    void OnPostRender()
    {
        RenderSettings.fog = _previousFogState;
    }
}
