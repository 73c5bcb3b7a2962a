/*
 * Raises or lowers the render resolution to hold the frame rate in range. _width keeps the width
 * between 640 and the native width, and height follows proportionally, so a 1920 by 1080 screen at
 * width 1440 gives 1440 / 1920 * 1080 = 810. With IsAutoEnabled, each FPS report outside 33 to 59
 * scales the width by 10 percent, up or down by the sign of _limits.Percents(fps), unless a scene
 * is loading.
 */
using GALMEZA.Portable.Singletons;
using GALMEZA.Reusable;
using GALMEZA.Reusable.SceneLoader;
using UnityEngine;

public class ResolutionManager : SingletonMonoBehaviour<ResolutionManager>
{
    public GALMEZA.Reusable.RangedFloatValue _width = new GALMEZA.Reusable.RangedFloatValue(860, 1, 1);
    [SerializeField]
    int _defaultHeight;

    [SerializeField]
    int _defaultWidth;

    static public bool IsAutoEnabled = false;
    public GALMEZA.Reusable.RangedFloat _limits = new GALMEZA.Reusable.RangedFloat(STABLE_FPS, 59f);

    float _updateInterval;
    float _changeStep = 0.1f;
    const float STABLE_FPS = 33f;

    void Start()
    {
        _width = new GALMEZA.Reusable.RangedFloatValue(640f, Screen.width, Screen.width);
        _defaultWidth = Screen.width;
        _defaultHeight = Screen.height;
    }

    void Update()
    {
        // Held keys move the width by about one pixel per second but do not apply it;
        // SetResolution runs only through the other paths.
        if (Input.GetKey("="))
            _width.CurrentValue += Time.deltaTime;
        if (Input.GetKey("-"))
            _width.CurrentValue -= Time.deltaTime;
    }

    private void OnValidate()
    {
        UpdateResolution();
    }

    void OnEnable()
    {
        AutoSingletonMonoBehaviour<FramesCounterManager>.Instance.GetCouner(3f).OnChange += OnMeasureFps;
    }

    void OnDisable()
    {
        AutoSingletonMonoBehaviour<FramesCounterManager>.Instance.GetCouner(3f).OnChange -= OnMeasureFps;
    }

    void OnMeasureFps(int fps)
    {
        if (!IsAutoEnabled)
            return;

        if (_limits.RangeContains(fps))
            return;

        if (SceneLoader.IsActive)
            return;

        _width.CurrentValue *= (1 + _changeStep * (_limits.Percents(fps) > 0 ? 1 : -1));

        // At the minimum width no new resolution is applied.
        if (_width.CurrentValue != _width.MinValue)
        {
            UpdateResolution();
        }
    }

    void UpdateResolution()
    {
        Screen.SetResolution((int)_width.CurrentValue, (int)(_width.CurrentValue / _width.MaxValue * _defaultHeight), false);
    }

    public void UpdateResolution(UnityEngine.UI.Slider slider)
    {
        slider.maxValue = _width.MaxValue;
        slider.minValue = _width.MinValue;
        // The slider's value is the width in pixels.
        _width.CurrentValue = slider.value;
        UpdateResolution();
    }
}
