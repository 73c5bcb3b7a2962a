/*
 * Flies an arrow either on an arc that homes on a point of a target, or as a ballistic shot that
 * ends on a raycast hit or a timeout. LaunchTo starts Design, which picks FollowTarget or Throw
 * and runs it as a nested coroutine with the trail on. When that finishes, Design turns the trail
 * off and hands the object back to SmartPool. StartThrow runs Throw on its own, without the trail
 * or despawn steps. Callbacks get the target or hit transform, or null on timeout.
 */
using GALMEZA.Game.Environment;
using GALMEZA.Portable.Singletons;
using System;
using System.Collections;
using UnityEngine;

public class ArrowScript : MonoBehaviour
{
    [SerializeField]
    private TrailRenderer trailRenderer;

    [SerializeField]
    private LineRenderer _lineRenderer;

    [ContextMenu("Init")]
    private void Reset()
    {
        if (!trailRenderer)
        {
            trailRenderer = GetComponentInChildren<TrailRenderer>();
        }

        if (!_lineRenderer)
        {
            _lineRenderer = GetComponentInChildren<LineRenderer>();
        }
    }

    public float launchForce = 10;

    Vector3 startPos;
    Vector3 virtPos;
    Vector3 actPos;
    float startDistance;
    float curDistance;

    IEnumerator _followTarget;
    public IEnumerator _throw;

    public Vector3 UpwardAxis = Vector3.zero;

    [SerializeField, Range(0, 10)]
    float ArrowTraectoryDevider = 10;

    public float _Mass = 0.15f;

    public void LaunchTo(EnvironmentObject eo = null, Vector3 offset = new Vector3(), Action<Transform> callback = null)
    {
        _followTarget = Design(eo, offset, callback);
        StartCoroutine(_followTarget);
    }

    IEnumerator Design(EnvironmentObject eo = null, Vector3 offset = new Vector3(), Action<Transform> callback = null)
    {
        // Without a target the arrow flies along its local up axis, with a 5 second timeout and
        // layer mask -1, which hits every layer.
        _followTarget = (eo) ? FollowTarget(eo, offset, callback) : Throw(transform.up, 5, -1, callback);

        TrailSetActive(true);

        // Yielding the inner enumerator waits for it to finish before the trail is turned off and
        // the object despawned.
        yield return _followTarget;

        TrailSetActive(false);

        AutoSingletonMonoBehaviour<GALMEZA.Portable.Pool.SmartPool>.Instance.Despawn(gameObject, 3);

        StopCoroutine(_followTarget);

        _followTarget = null;
    }

    IEnumerator FollowTarget(EnvironmentObject eo, Vector3 offset, Action<Transform> callback)
    {
        Transform targetTrans = eo.transform;
        Vector3 targetPosition = targetTrans.TransformPoint(offset);

        startPos = transform.position;

        virtPos = startPos;

        curDistance = float.PositiveInfinity;

        // Ends once the virtual point is within 1 unit of the target point.
        while (curDistance > 1)
        {
            targetPosition = targetTrans.TransformPoint(offset);
            // Recomputed from the fixed start point each frame, so a moving target rescales the
            // arc.
            startDistance = Vector3.Distance(startPos, targetPosition);
            virtPos = Vector3.MoveTowards(virtPos, targetPosition, Time.deltaTime * launchForce/2);
            curDistance = Vector3.Distance(virtPos, targetPosition);
            // Height is (startDistance / ArrowTraectoryDevider) * sin(pi * progress), zero at both
            // ends; with startDistance 20 and divider 10, halfway (curDistance 10) gives a height
            // of 2.
            actPos = virtPos + Vector3.up * ((startDistance / ArrowTraectoryDevider) * Mathf.Sin(Mathf.PI * (1 - curDistance / startDistance)));
            // The 90 degree turn about x points the model's local up axis along its travel.
            transform.rotation = Quaternion.LookRotation(actPos - transform.position) * Quaternion.Euler(90,0,0);
            Debug.DrawLine(transform.position, actPos, Color.red);
            transform.position = actPos;

            yield return null;
        }

        if (callback != null)
        {
            callback(targetTrans);
        }

        // Parenting keeps the arrow stuck to the target as it moves.
        transform.parent = targetTrans;
    }

    public void Initialize(float speed, float gravity)
    {
        launchForce = speed;
        _Mass = gravity;
    }

    public void StartThrow(Vector3 direction, int layer, Action<Transform> callback)
    {
        // Only one Throw coroutine may move the arrow, so an earlier one is stopped first.
        if (_throw != null)
        {
            StopCoroutine(_throw);
            _throw = null;
        }

        _throw = Throw(direction, 5, layer, callback, QueryTriggerInteraction.Collide);
        StartCoroutine(_throw);
    }

    public void TrailSetActive(bool state)
    {
        if (trailRenderer)
        {
            trailRenderer.enabled = state;
        }
    }

    public void LineSetActive(params Vector3[] position)
    {
        if (_lineRenderer)
        {
            if(position==null || position.Length == 0)
            {
                _lineRenderer.enabled = false;
            }
            else
            {
                _lineRenderer.enabled = true;
                _lineRenderer.positionCount = position.Length;
                _lineRenderer.SetPositions(position);
            }
        }
    }

    IEnumerator Throw(Vector3 direction, float timeOut = 5, int layer = -1, Action<Transform> callback = null, QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.Ignore)
    {
        Vector3 move = direction * launchForce;

        float _startTime = Time.time;

        Debug.DrawRay(transform.position, move * move.magnitude, Color.red,1);

        RaycastHit _hit;
        // The ray reaches about as far as one frame's step, so hits between frames are not
        // skipped; the first check runs before any movement.
        while (!Physics.Raycast(transform.position, move, out _hit, move .magnitude * Time.deltaTime, layer,triggerInteraction))
        {
            yield return null;
            Debug.DrawRay(transform.position, move * move.magnitude * Time.deltaTime, Color.red);
            
            // Velocity changes before position; with _Mass 0.15 and gravity -9.81, downward speed
            // grows by about 1.47 units per second each second.
            move += Physics.gravity * _Mass * Time.deltaTime;
            transform.position += move * Time.deltaTime;

            transform.forward = Quaternion.LookRotation(-move)* UpwardAxis;

            if ((Time.time - _startTime) > timeOut)
            {
                Debug.Log("Throw End By Time Out");
                if (callback != null)
                {
                    callback(null);
                }
                TrailSetActive(false);

                yield break;
            }
        }

        if (callback != null)
        {
            callback(_hit.transform);
        }
    }
}
