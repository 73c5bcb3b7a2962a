using System;
using System.Collections.Generic;
using GALMEZA.Portable.Singletons;
using UnityEngine;

/// <summary>
/// Measures the frame rate: a counter per period tells its listeners the frames per second at the
/// end of each period, the first period starting when its first listener comes.
/// </summary>
public class FramesCounterManager : AutoSingletonMonoBehaviour<FramesCounterManager>
{
    public class FramesCounter
    {
        public float Period, Time;
        public int Frames;
        Action<int> _onChange;

        public event Action<int> OnChange
        {
            add
            {
                if (_onChange == null)
                    Time = Frames = 0;
                _onChange += value;
            }
            remove { _onChange -= value; }
        }

        public void Count(float deltaTime)
        {
            Frames++;
            if ((Time += deltaTime) < Period)
                return;
            var fps = Mathf.RoundToInt(Frames / Time);
            Time = Frames = 0;
            _onChange?.Invoke(fps);
        }
    }

    readonly Dictionary<float, FramesCounter> _counters = new Dictionary<float, FramesCounter>();

    public override bool DontDestroy { get => true; set { } }

    public FramesCounter GetCouner(float seconds)
    {
        if (!_counters.ContainsKey(seconds))
            _counters[seconds] = new FramesCounter { Period = seconds };
        return _counters[seconds];
    }

    void Update()
    {
        foreach (var counter in _counters.Values)
            counter.Count(UnityEngine.Time.unscaledDeltaTime);
    }
}
