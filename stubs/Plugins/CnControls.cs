// Stand-in for the CnControls joystick plug-in: its virtual axes are the device's axes.
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        public static float GetAxis(string axisName) => Input.GetAxis(axisName);
    }
}
