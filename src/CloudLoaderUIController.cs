/*
 * Cloud loading panel with no controller name; cancelling drops any pending cloud-service
 * callbacks, then hides the panel.
 */
using GALMEZA.Portable.Singletons;
using GALMEZA.Portable.UI;

public class CloudLoaderUIController : UIController
{
    public override ControllerNames Name
    {
        get
        {
            return ControllerNames.None;
        }
    }

    public void CancelFetching()
    {
        AutoSingletonMonoBehaviour<CloudServicesManager>.Instance.ClearCallbacks();
        SetActive(false);
    }
}
