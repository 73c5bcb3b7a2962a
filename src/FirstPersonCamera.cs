/*
 * Serializable settings object whose owner must call UpdateCamera each frame, which moves the
 * origin follower, then positions and rotates the camera follower, then applies the look step, all
 * skipped while Enabled is false.
 */
using System;
using UnityEngine;

[Serializable]
public class FirstPersonCamera
{
    [SerializeField]
    Camera _camera;

    public Camera Camera { get => _camera;}

    public FollowTarget _follow;

    [SerializeField]
    private FollowTarget _originFollow; //для вылета луча. избавимся от конфликта Follow && Follow

    public LookAt _look;

    public bool Enabled = true;

    public void UpdateCamera()
    {
        if (!Enabled)
            return;

        _originFollow.UpdatePosition();

        _follow.UpdatePosition();
        _follow.UpdateRotation();

        _look.UpdateLook();

        Debug.DrawRay(_camera.transform.position, _camera.transform.forward * 5);
    }

    public void SetActive(bool state) { _camera.enabled = state; }

    public Ray GetRay()
    {
        // Ray through the centre of the viewport.
        return _camera.ViewportPointToRay(Vector3.one / 2);
    }
}
