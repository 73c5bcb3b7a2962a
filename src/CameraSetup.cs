/*
 * Holds three camera references, reached through the Singleton base class.
 */
using GALMEZA.Patterns;
using UnityEngine;

public class CameraSetup : Singleton<CameraSetup> {
    public Camera TPCamera;
    public Camera FPCamera;
    public Camera NPCamera;
    private void Start() {


    }
}
