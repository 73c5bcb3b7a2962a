/*
 * Countdown UI that drains a fill image and counts down whole seconds over TotalTime while an
 * audio clip plays, then pauses the audio when time runs out; enabling the component resets the
 * display.
 */
using System.Collections;
using UnityEngine;

public class Timer : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image _fillImage;

    [SerializeField]
    private UnityEngine.UI.Text _timerText;

    [SerializeField]
    private AudioClip _clip;

    [SerializeField]
    private AudioSource _source;

    public float TotalTime = 60;
    private IEnumerator _activeTimer;

    public void OnEnable()
    {
        _fillImage.fillAmount = 1f;
        _timerText.text = TotalTime.ToString();
        _source.Pause();
    }

    public void StartTimer()
    {
        // Stops any running countdown so that only one coroutine updates the UI.
        if (_activeTimer != null) StopCoroutine(_activeTimer);
        _activeTimer = TimerCoroutine(TotalTime);
        StartCoroutine(_activeTimer);

        _source.clip = _clip;
        _source.Play();
    }

    private IEnumerator TimerCoroutine(float totalTime)
    {
        float time = 0;
        while (time < totalTime)
        {
            // Yields before the first step, so the countdown begins on the next frame.
            yield return null;
            time += Time.deltaTime;
            _fillImage.fillAmount = (totalTime - time) / totalTime;
            // Truncates toward zero, so 59.7 s left shows 59, and a small negative overshoot on
            // the last frame shows 0.
            _timerText.text = ((int) (totalTime - time)).ToString();
        }

        _source.Pause();
    }
}
