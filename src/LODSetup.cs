using UnityEngine;

public class LODSetup : MonoBehaviour
{
    [SerializeField]
    private LODGroup _lodGroup;

    public float CULL_PERCENTS = 0.05f;

    /// <summary>
    /// Picks up the LODGroup on this object when the component is added or reset.
    /// </summary>
    private void Reset()
    {
        _lodGroup = GetComponent<LODGroup>();
    }

    [ContextMenu("SetUp")]
    private void SetUp()
    {
        MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
        LOD[] lods = new LOD[rends.Length];

        for (int i = 0; i < lods.Length; i++)
        {
            lods[i] = new LOD();
            // Every renderer becomes its own LOD level, the thresholds falling in even steps from
            // CULL_PERCENTS. With 0.05 and 5 renderers the levels get 0.05, 0.04, ... 0.01.
            lods[i].screenRelativeTransitionHeight = CULL_PERCENTS * (rends.Length - i) / rends.Length;
            lods[i].renderers = new Renderer[] { rends[i] };
        }

        _lodGroup.SetLODs(lods);
        _lodGroup.RecalculateBounds();
    }
}
