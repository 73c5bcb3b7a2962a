/*
 * Moves the camera smoothly toward a point near a target. The point can be clamped to a box and is
 * shifted by Offset, then pulled back along the camera's forward axis by the current height value.
 */
using GALMEZA.Reusable;
using UnityEngine;

public class CameraTarget : MonoBehaviour
{

    Transform _transform;

    #region Target
    [SerializeField]
    Transform _target;
    #endregion

    #region Clamp 
    [Header("Clamp")]
    public bool Clamp = false;
    public Vector3 Offset = Vector3.zero;
    public RangedFloatValue Hieght = new RangedFloatValue(0, 1, 100);
    #endregion

    public float LerpSpeed = 10;

    public Vector3 ClampRoot = new Vector3(100, 0, 100);
    public Vector3 ClampSize = new Vector3(2800, 10000, 1800);

    Vector3 NeedPosition = new Vector3(1150, 1400, 700);
    #region Initialize
    void Awake()
    {
        _transform = transform;
    }
    #endregion

    /// <summary>
    /// Sets only x and z; while a target is assigned, Update replaces NeedPosition every frame.
    /// </summary>
    public void SetFocus(Vector3 target)
    {
        NeedPosition.x = target.x;
        NeedPosition.z = target.z;
    }

    #region Update
    public void Update()
    {
        if (!_target) { return; }

        NeedPosition = Clamp ? GALMEZA.Patterns.Base.Clamp(_target.position, ClampRoot, ClampSize) : _target.position;
        NeedPosition += Offset;
        // Backs off along the view direction by the height value, so the camera sits that far from
        // the point.
        var need = NeedPosition - (_transform.forward * Hieght.CurrentValue);
        // Lerping by deltaTime times LerpSpeed eases the movement; e.g. at speed 10 and a 0.02 s
        // frame it covers a fifth of the remaining gap.
        _transform.position = Vector3.Lerp(transform.position, need, Time.deltaTime * LerpSpeed);
    }
    #endregion
}
