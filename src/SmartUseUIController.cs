/*
 * Builds a pick menu from pooled parts, one SimpleUISlot button and one Text label per option,
 * kept in two lists that Clear returns to SmartPool. Input points are taken as local to
 * _backgroundsRoot, moved to world space and matched to the nearest button with Closest.
 * SetActiveButton highlights that button and ClickActiveButton clicks it; both do nothing while
 * the menu is empty.
 */
using GALMEZA.Game.Interact;
using GALMEZA.Portable;
using GALMEZA.Portable.Pool;
using GALMEZA.Portable.Singletons;
using GALMEZA.Portable.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SmartUseUIController : UIController
{
    [SerializeField]
    Transform _backgroundsRoot;

    [SerializeField]
    SimpleUISlot _backgroundPrefab;

    [SerializeField]
    Transform _optionsRoot;

    [SerializeField]
    Text _optionPrefab;

    List<SimpleUISlot> _spawnedButtons = new List<SimpleUISlot>();
    List<Text> _spawnedTexts = new List<Text>();


    public void SetActiveButton(Vector3 input)
    {
        if (_spawnedButtons.Count == 0)
            return;

        input = _backgroundsRoot.TransformPoint(input);

        var closest = input.Closest(_spawnedButtons.ToArray());

        foreach (var button in _spawnedButtons)
        {
            if (closest != button)
            {
                // Every other button is deselected so only the nearest one shows as selected.
                button._button.OnDeselect(null);
            }
        }

        closest._button.OnSelect(null);
    }

    public void ClickActiveButton(Vector3 input)
    {
        if (_spawnedButtons.Count == 0)
            return;

        input = _backgroundsRoot.TransformPoint(input);

        var closest = input.Closest(_spawnedButtons.ToArray());

        closest.Click();
    }

    public void Initialize(params InteractableBase[] options)
    {
        // Clearing first keeps repeated calls from stacking old options.
        Clear();

        foreach (var option in options)
        {
            var btn = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(_backgroundPrefab);
            btn.transform.SetParent(_backgroundsRoot);
            // SetParent keeps world scale by default, so local scale is reset for the UI layout.
            btn.transform.localScale = Vector3.one;
            // Clicking hands this option to ScreenUseController.Use.
            btn.SetCallback(o => ScreenUseController.Instance.Use(o as InteractableBase), option);

            _spawnedButtons.Add(btn);

            var text = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(_optionPrefab);
            text.transform.SetParent(_optionsRoot);
            text.transform.localScale = Vector3.one;
            text.text = option.MenuName;

            _spawnedTexts.Add(text);
        }
    }

    [ContextMenu("Clear")]
    public void Clear()
    {
        foreach (var item in _spawnedButtons)
        {
            AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(item.gameObject);
        }
        _spawnedButtons.Clear();

        foreach (var item in _spawnedTexts)
        {
            AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(item.gameObject);
        }
        _spawnedTexts.Clear();
    }

}
