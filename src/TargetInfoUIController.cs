/*
 * Singleton panel showing a target's name and bars, hidden again 3 seconds after the latest update
 * because each update restarts the Disable coroutine.
 */
using GALMEZA.Portable.Singletons;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TargetInfoUIController : SingletonMonoBehaviour<TargetInfoUIController>
{
    [SerializeField]
    private Text targetName;

    [SerializeField]
    private Image backGroung;

    [SerializeField]
    private Image fillBar;

    [SerializeField]
    private Image tameFillBar;
    IEnumerator disable;

    /// <summary>
    /// Each enable starts with the elements hidden; the setters show them again afterwards.
    /// </summary>
    void OnEnable()
    {
        SetActive(false);
    }

    public void SetInto(float fill, string name)
    {
        // Activating the object first lets its OnEnable run before the elements are shown, and
        // lets the coroutine start.
        gameObject.SetActive(true);

        SetActive(true);
        fillBar.fillAmount = fill;
        targetName.text = name;

        if (disable != null)
        { 
            StopCoroutine(disable);
        }
        disable = Disable();
        StartCoroutine(disable);
        
    }

    public void BarChanges(float fill, float hpFill, string name)
    {
        gameObject.SetActive(true);
        SetActive(true);
        // tameFillBar is optional; without it only the health bar is set.
        if (tameFillBar)
            tameFillBar.fillAmount = fill;
        fillBar.fillAmount = hpFill;
        targetName.text = name;

        // A parent can keep the object inactive even after SetActive(true), and a coroutine cannot
        // start then.
        if (gameObject.activeInHierarchy)
        {
            if (disable != null)
            {
                StopCoroutine(disable);
            }
            disable = Disable();
            StartCoroutine(disable);
        }

    }

    IEnumerator Disable()
    {
        yield return new WaitForSeconds(3);
        SetActive(false);
    }

    void SetActive(bool state)
    {
        backGroung.gameObject.SetActive(state);
        fillBar.enabled = state;
        if (tameFillBar)
            tameFillBar.enabled = state;
        targetName.enabled = state;
    }
}
