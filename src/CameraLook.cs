/*
 * Each frame rotates this object from two CnControls input axes, yaw from X and inverted pitch
 * from Y, scaled by frame time and Sensitivity.
 */
using CnControls;
using GALMEZA.Reusable;
using UnityEngine;

public class CameraLook : MonoBehaviour
{
    public RangedFloat _angleYLimit = new RangedFloat(-60, 60);
    public string InputXAxis = "Horizontal";
    public string InputYAxis = "Vertical";
    public float Sensitivity = 3;

    void Update()
    {
        Vector3 angles = Vector3.up * CnInputManager.GetAxis(InputXAxis) +
                         Vector3.right * -CnInputManager.GetAxis(InputYAxis);
        angles *= Time.deltaTime * Sensitivity;
        transform.rotation = Quaternion.Euler((angles) + transform.rotation.eulerAngles);
    }
}
