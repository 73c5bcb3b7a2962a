/*
 * A UIController with no behaviour of its own, registered under ControllerNames.None.
 */
using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Portable.UI;

public class SimpleUIController : UIController
{
    public override ControllerNames Name => ControllerNames.None;
}
