using System;
using UnityEngine;

/// <summary>
/// Turns Looker so that its forward points at Target.
/// </summary>
[Serializable]
public class LookAt
{
    public Transform Looker;
    public Transform Target;

    public void UpdateLook()
    {
        Looker.LookAt(Target);
    }
}
