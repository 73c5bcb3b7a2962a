/*
 * Orbit camera that turns with mouse input and places itself at _camOffset from a target, measured
 * in its own rotation.
 */
using UnityEngine;

[System.Serializable]
public class ThirdPersonCamera
{
    [SerializeField]
    Transform _camTrans;

    [SerializeField]
    Transform _targetTrans;

    Vector3 _newRotation;

    [SerializeField]
    Vector3 _camOffset = new Vector3(0f, 1f, -4f);

    [SerializeField]
    float _camSens = 30f;

    [SerializeField, Range(-90, 90)]
    float _minLimit = -10;

    [SerializeField,Range(-90,90)]
    float _maxLimit = 80;

    public void RotateCamera(float mouseYInput, float mouseXInput, float deltaTime)
    {
        // Pitch accumulates and is clamped; mouse Y of 1 with sensitivity 30 and deltaTime 0.02
        // lowers it by 0.6 degrees.
        _newRotation.x -= mouseYInput * _camSens * deltaTime;
        _newRotation.x = Mathf.Clamp(_newRotation.x, _minLimit, _maxLimit);
        // Yaw is read back from the transform each call, and roll stays zero.
        _newRotation.y = _camTrans.eulerAngles.y + mouseXInput * _camSens * deltaTime;

        // The offset is rotated by the current camera rotation, so the camera orbits the target.
        _camTrans.eulerAngles = _newRotation;
        _camTrans.position = _camTrans.rotation * _camOffset + _targetTrans.position;
    }
}
