using System;
using System.Collections.Generic;
using GALMEZA.Portable.Singletons;
using UnityEngine;

/// <summary>
/// Measures the frame rate: a counter per period tells its listeners the frames per second at the
/// end of each period; its first period starts when its first listener comes.
/// </summary>
public class FramesCounterManager : AutoSingletonMonoBehaviour<FramesCounterManager>
{
    public class Counter
    {
        public float Period, Seconds;
        public int Frames;
        Action<int> _onChange;

        public event Action<int> OnChange
        {
            add { if (_onChange == null) Seconds = Frames = 0; _onChange += value; }
            remove { _onChange -= value; }
        }

        public void Count()
        {
            Frames++;
            if ((Seconds += Time.unscaledDeltaTime) < Period)
                return;
            var fps = Mathf.RoundToInt(Frames / Seconds);
            Seconds = Frames = 0;
            _onChange?.Invoke(fps);
        }
    }

    readonly Dictionary<float, Counter> _counters = new Dictionary<float, Counter>();

    public override bool DontDestroy { get => true; set { } }

    public Counter GetCouner(float seconds)
    {
        if (!_counters.ContainsKey(seconds))
            _counters[seconds] = new Counter { Period = seconds };
        return _counters[seconds];
    }

    void Update()
    {
        foreach (var counter in _counters.Values)
            counter.Count();
    }
}
