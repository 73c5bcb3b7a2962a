/*
 * Turns a two-axis use input into interaction. A press, with either axis non-zero, opens a menu of
 * the closest interactable's active options or uses it at once. Moving highlights the menu button
 * nearest the input, and releasing clicks that button and closes the menu. IsActive acts only when
 * its value changes, so ProcessStateChange and OnUseInput run once per press and once per release.
 */
using GALMEZA.Game.Interact;
using GALMEZA.Portable.Singletons;
using System;
using UnityEngine;

public class SmartUseController : SingletonMonoBehaviour<SmartUseController>
{
    [SerializeField]
    private SmartUseUIController _uiController;


    [SerializeField]
    float minimumDelta = 0.15f;

    private void Reset()
    {
        if (!_uiController)
        {
            _uiController = FindObjectOfType<SmartUseUIController>();
        }
    }

    const string UseXAxis = "Use X Axis";
    const string UseYAxis = "Use Y Axis";

    Vector3 _position;
    Vector3 _lastPosition;
    /// <summary>
    /// Zero means no press recorded yet; ProcessStateChange resets it on release.
    /// </summary>
    Vector3 _pressPosition;

    public bool _isActive;
    public static event Action<bool> OnUseInput;



    public bool IsActive
    {
        get => _isActive;
        private set
        {
            if (_isActive != value)
            {
                _isActive = value;
                ProcessStateChange(value);

                OnUseInput?.Invoke(_isActive);
            }
        }
    }

    public void Start()
    {
        _uiController.SetActive(IsActive);
    }

    void CheckIsActive()
    {
        _position.x = CnControls.CnInputManager.GetAxis(UseXAxis);
        _position.y = CnControls.CnInputManager.GetAxis(UseYAxis);

        if (_position != Vector3.zero)
        {
            if (_pressPosition == Vector3.zero)
            {
                _pressPosition = _position;
            }

            _lastPosition = _position;
        }

        // Setting IsActive here runs the release handling before Update hides and clears the menu,
        // so the click still finds its buttons.
        IsActive = (_position != Vector3.zero);
    }

    private void Update()
    {
        CheckIsActive();

        if (IsActive)
        {
            _uiController.SetActiveButton(_position);
        }
        else
        {
            _uiController.SetActive(false);
            _uiController.Clear();
        }
    }

    void ProcessStateChange(bool value)
    {
        Debug.Log("ProcessStateChange " + value);
        if (value)
        {
            var InteractiveTarget = InteractionTrigger.Instance.Closest as InteractableStateMachine;
            if (InteractiveTarget)
            {
                var options = InteractiveTarget.GetAllActive();
                Debug.Log("ProcessStateChange " + options.Length);
                if (options.Length > 0)
                {
                    _uiController.SetActive(true);
                    _uiController.Initialize(options);
                    return;
                }
            }
            // Without a state machine or any active options, the closest interactable is used at
            // once and no menu is built, so the release click finds no buttons and does nothing.
            ScreenUseController.Instance.Use(InteractionTrigger.Instance.Closest);
        }
        else
        {
            // The delta is only logged.
            var delta = (_pressPosition - _lastPosition).magnitude;
            Debug.Log("Delta Magnitude " + delta);
            _uiController.ClickActiveButton(_lastPosition);
            _uiController.SetActive(false);
            _uiController.Clear();
            _pressPosition = Vector3.zero;
        }
    }
}
