using System;
using GALMEZA.Portable.Singletons;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialog that tells the player an error; its close button hides it and runs the given callback.
/// </summary>
public class ErrorDialog : SingletonMonoBehaviour<ErrorDialog>
{
    public enum ErrorType
    {
        RewardNotReady,
    }

    [SerializeField] private GameObject _panel;
    [SerializeField] private Text _message;
    [SerializeField] private Button _closeButton;

    private Action _onClose;

    protected override void OnAwake()
    {
        _closeButton.onClick.AddListener(Close);
    }

    /// <summary>
    /// Shows the dialog with the message, or the error's name when there is none.
    /// </summary>
    public void SetError(ErrorType type, string message, Action onClose)
    {
        _message.text = message ?? type.ToString();
        _onClose = onClose;
        _panel.SetActive(true);
    }

    public void Close()
    {
        _panel.SetActive(false);
        if (_onClose != null)
        {
            _onClose();
        }
    }
}
