/*
 * Base for weather behaviours that advance from a day-progress value and then publish shader
 * values.
 */
using UnityEngine;

public abstract class AbstractWeatherComponent : MonoBehaviour
{
    public abstract void UpdateComponent(float dayProgress);
    public abstract void UpdateShaderProperties();
}
