using UnityEngine;

/// <summary>
/// One cell of WaterManager's grid: the cell's position and the water and ground tiles placed there.
/// </summary>
public struct PairVector3GameObject
{
    public Vector3 vector;
    public GameObject go;
    public GameObject ground;
}
