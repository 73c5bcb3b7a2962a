/*
 * Serializable bundle settings: a version, the manifest bundle name, a size text, base bundles,
 * and default pairs mapping each listed scene name to the gamecore bundle.
 */
using UnityEngine;

[System.Serializable]
public class BundlesConfig
{
    public int version;
    public string ManifestBundlesName = "Android";
    public string Size = "87.3";
    public string[] BaseBundles;

    public Pair[] PossibleScenes = new Pair[]
    {
        new Pair("GameScene", "gamecore"),
        new Pair("MenuScene", "gamecore"),
        new Pair("Weather", "gamecore"),
        new Pair("GlobalMap", "gamecore"),
        new Pair("NewGameCutscene", "gamecore")
    };
}
