using GALMEZA.Portable.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The download panel: title, message, error and size texts, a progress slider and an offline marker.
/// </summary>
public class UpdateDataUIController : UIController
{
    [SerializeField] private Text _title;
    [SerializeField] private Text _message;
    [SerializeField] private Text _error;
    [SerializeField] private Text _size;
    [SerializeField] private Slider _progress;
    [SerializeField] private GameObject _offline;

    public void SetTitle(string text)
    {
        _title.text = text;
    }

    public void SetMessage(string text)
    {
        _message.text = text;
    }

    public void SetError(string text)
    {
        _error.text = text;
    }

    /// <summary>
    /// The download size, in megabytes.
    /// </summary>
    public void SetSizeText(string size)
    {
        _size.text = size + " MB";
    }

    public void UpdateProgress(float progress)
    {
        _progress.value = progress;
    }

    public void SetStateOffline(bool offline)
    {
        _offline.SetActive(offline);
    }
}
