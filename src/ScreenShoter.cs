/*
 * Saves screenshots to Application.persistentDataPath from context-menu commands. CaptureObjects
 * walks ObjectsToCapture: objects that belong to no scene, such as prefab assets, are instantiated
 * temporarily, while scene objects are shown alone through SetActiveObject. TakeScreen writes
 * numbered shots, and TakeCubeMap turns this transform through six directions paired by index with
 * CubeMpsNames and Rotations. Both coroutines share _capture, so starting one stops the other.
 */
using System.Collections;
using UnityEngine;

public class ScreenShoter : MonoBehaviour
{
    public GameObject[] ObjectsToCapture;
    public Vector3 Rotation;
    IEnumerator _capture;
    [SerializeField]
    private int superSize= 4;
    public string Path;
    public const string CUBEMAP_KEY = "/";
    
    public string CubemapName = "Cubemap";
    public string[] CubeMpsNames = new string[]
                                   {
                                   "Z+", "X+", "Z-", "X-", "Y+", "Y-" 
                                   };
    public Vector3[] Rotations = new[] 
                                 {
                                         
                                         Vector3.zero,
                                         Vector3.up     * 90,
                                         Vector3.up     * 180,
                                         Vector3.up     * 270,
                                         Vector3.right  * 270,
                                         Vector3.right  * 90,
                                 };

    [ContextMenu("Start Capture")]
    public void StartCapture()
    {
        if (_capture != null) StopCoroutine(_capture);
        _capture = CaptureObjects();
        StartCoroutine(_capture);
    }

    IEnumerator CaptureObjects()
    {
        Debug.Log("Start Capture");
        GameObject temp = null;
        foreach (var obj in ObjectsToCapture)
        {
            if (obj == null)
            {
                Debug.LogError("NULL REF");
                continue;
            }

            // An empty scene name marks an object that is not in any scene, so a copy is spawned
            // with the Rotation angles.
            if (string.IsNullOrEmpty(obj.scene.name))
                 temp = Instantiate(obj, Vector3.zero, Quaternion.Euler(Rotation));
            else SetActiveObject(obj);
            
            // Waits a frame so the spawned or activated object is rendered before the capture is
            // requested.
            yield return null;
            ScreenCapture.CaptureScreenshot($"{Application.persistentDataPath}/{obj.name}.PNG",10);
            yield return null;
            if (temp != null) Destroy(temp);
        }
        Debug.Log("Capture Finished: " + Application.persistentDataPath);
    }

    void SetActiveObject(GameObject go)
    {
        foreach (var obj in ObjectsToCapture)
        {
            if (obj != null) obj.SetActive(obj == go);
        }
    }
    
    
    private int i;
    [ContextMenu("Take Screen")]
    public void TakeScreen()
    {
        // The counter lives on this component, so file names start again at Screen0 for each new
        // instance or play session.
        ScreenCapture.CaptureScreenshot(Application.persistentDataPath + $"/Screen{i}.PNG",superSize);
        i++;
        Debug.Log(Application.persistentDataPath);
    }
    
    
    [ContextMenu("Take CubeMap")]
    public void TakeCubeMap()
    {
        if (_capture != null) StopCoroutine(_capture);
        _capture = CubemapCapture();
        StartCoroutine(_capture);
    }
    
    IEnumerator CubemapCapture()
    {
        // Rotations needs at least as many entries as CubeMpsNames, because both are read with the
        // same index.
        for (int i = 0; i < CubeMpsNames.Length; i++)
        {
            var cname = CubeMpsNames[i];
            transform.rotation = Quaternion.Euler(Rotations[i]);
            // For example, index 1 gives persistentDataPath + "/1CubemapX+", then the rotation's
            // text form and ".PNG".
            string path = Application.persistentDataPath + CUBEMAP_KEY + i + CubemapName + cname +
                          transform.rotation + ".PNG";
            ScreenCapture.CaptureScreenshot(path, superSize);
            yield return new WaitForSeconds(1f);
            Debug.Log("TakeCubeMap :" + path);
        }
    }

    public enum PathVariants
    {
        StreamingAssets    = 0,
        PersistentDataPath = 1,
    }
}
