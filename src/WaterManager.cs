/*
 * Keeps a square grid of pooled water and ground tiles under the followed transform and moves the
 * tiles as it moves. Init sizes the grid to raduis/scale cells per side. Every 0.3 seconds Update
 * computes each cell's snapped position and touches only cells whose position changed or whose
 * water tile is missing.
 */
using GALMEZA.Patterns;
using GALMEZA.Portable.Singletons;
using System.Collections.Generic;
using UnityEngine;

public class WaterManager : MonoBehaviour
{
    public Transform FollowTransform;

    public GameObject WaterPrefab;
    public GameObject GroundPrefab;


    public Vector3 spawnOffset;
    public Vector3 spawnGroundOffset;
    public List<GameObject> spawned;
    public PairVector3GameObject[][] positionToSpawn;
    public Vector3 PositionToSpawn;

    public int raduis = 200;
    public int scale = 100;
    public float delay = float.MinValue;

    private void Start()
    {
        Init();
    }

    List<GameObject> despawn = new List<GameObject>();

    [ContextMenu("Init")]
    void Init()
    {

        // Integer division: 200/100 gives a 2 by 2 grid, and 250/100 also gives 2.
        positionToSpawn = new PairVector3GameObject[raduis / scale][];

        for (int i = 0; i < positionToSpawn.Length; i++)
        {
            positionToSpawn[i] = new PairVector3GameObject[raduis / scale];
        }
    }

    void Update()
    {
        if (!FollowTransform)
        {
            return;
        }

        // delay starts at float.MinValue, so the first frame always runs.
        if (Time.time < delay + 0.3f)
        {
            return;
        }
        delay = Time.time;

        if (positionToSpawn != null)
        for (int i = 0; i < positionToSpawn.Length; i++)
        {
            for (int j = 0; j < positionToSpawn[i].Length; j++)
            {

                    // The follow position is snapped by Base.Round with scale, its height dropped,
                    // then offset by cell index and centred by half of raduis; with defaults, a
                    // snapped (300, y, 500) puts cell (1, 0) at (300, 0, 400).
                    var pos = Vector3.Scale(Base.Round(FollowTransform.position, scale), Vector3.forward + Vector3.right) +
                           new Vector3(scale * i, 0, scale * j) - new Vector3(raduis / 2, 0, raduis / 2);

                    if (positionToSpawn[i][j].vector != pos || positionToSpawn[i][j].go == null)
                    {
                        positionToSpawn[i][j].vector = pos;

                        if (positionToSpawn[i][j].go== null)
                        {
                            positionToSpawn[i][j].go = AutoSingletonMonoBehaviour<GALMEZA.Portable.Pool.SmartPool>.Instance.Spawn(WaterPrefab);
                            positionToSpawn[i][j].go.transform.SetParent(transform);

                        }

                        if (positionToSpawn[i][j].ground == null)
                        {
                            positionToSpawn[i][j].ground = AutoSingletonMonoBehaviour<GALMEZA.Portable.Pool.SmartPool>.Instance.Spawn(GroundPrefab);
                            positionToSpawn[i][j].ground.transform.SetParent(transform);
                        }

                        // Ground sits at the cell position plus spawnGroundOffset, water exactly
                        // at it.
                        positionToSpawn[i][j].ground.transform.position = pos + spawnGroundOffset;
                        positionToSpawn[i][j].go.transform.position = pos;
                    }

            }
        }

    }
}
