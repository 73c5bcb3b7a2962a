using System;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class SimpleNavMeshController : MonoBehaviour
{
    [SerializeField]
    private Transform _targeTranform;

    [SerializeField]
    private NavMeshAgent _agent;

    private NavMeshHit _navHit;

    [SerializeField]
    private int shift = -1;

    private void Update()
    {
        if(!_agent || !_targeTranform)
        {
            return;
        }

        // The mask 1<<shift picks one area bit; the default of -1 searches all areas. The search
        // radius is 10 units.
        if (NavMesh.SamplePosition(_targeTranform.position, out _navHit, 10f, shift < 0 ? NavMesh.AllAreas : 1<<shift))
        {
            _agent.SetDestination(_navHit.position);
        }
    }
}
