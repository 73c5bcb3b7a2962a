using System;
using UnityEngine;

/// <summary>
/// Keeps Follower at Target, moved by Offset in the target's axes, and turned as the target.
/// </summary>
[Serializable]
public class FollowTarget
{
    public Transform Follower;
    public Transform Target;
    public Vector3 Offset;

    public void UpdatePosition()
    {
        Follower.position = Target.position + Target.rotation * Offset;
    }

    public void UpdateRotation()
    {
        Follower.rotation = Target.rotation;
    }
}
