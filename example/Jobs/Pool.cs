/*
 * Drives SmartPool through a scripted run and prints each result. The run spawns, despawns and
 * respawns a prefab asset, spawns by Resources path with a one-second despawn checked at two
 * engine times, despawns in bulk by parent and by list, and spawns asynchronously from an asset
 * bundle. BuildPoolAssets is called first, because the path and bundle spawns rely on the
 * resources it registers and the bundle source folder it sets. At the end, the pool's private
 * "pools" list is read by reflection to show which instances each pool holds as spawned or
 * despawned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using GALMEZA.Portable.Pool;
using UnityEngine;

public static partial class Jobs
{
    /// <summary>pool: SmartPool spawns a prefab, one by Resources path and one from the bundle
    /// "game_resources"; despawns (at once, after a delay, all under a parent, all in a list) and reuses.</summary>
    public static void Pool(string[] args)
    {
        // Crate is returned as an asset rather than registered, so it is spawned by reference and
        // not by path.
        var crate = BuildPoolAssets();
        var pool = SmartPool.Instance;

        var first = pool.Spawn(crate);
        Console.WriteLine($"spawn Crate: {Id(first)}");
        pool.Despawn(first);
        var again = pool.Spawn(crate);
        // Reference equality shows whether the despawned instance was handed out again.
        Console.WriteLine($"despawn, spawn Crate again: {Id(again)} (same instance: {again == first})");

        var barrel = pool.Spawn("Props/Barrel");
        Console.WriteLine($"spawn Resources path Props/Barrel: {Id(barrel)}");
        // The despawn is delayed by 1 s, so the two Run calls below straddle it: 0.5 s is before
        // the delay ends, and 0.5 + 0.6 = 1.1 s is after.
        pool.Despawn(barrel, 1f);
        EngineHost.Run(0.5f);
        Console.WriteLine($"despawn Barrel after 1 s: at 0.5 s active {barrel.activeSelf}");
        EngineHost.Run(0.6f);
        Console.WriteLine($"despawn Barrel after 1 s: at 1.1 s active {barrel.activeSelf}");

        var shelf = new GameObject("Shelf").transform;
        // Both crates get the Shelf as parent, which is what DespawnAll(shelf) below selects by.
        var onShelf = Enumerable.Range(0, 2).Select(_ => pool.Spawn(crate, shelf, Vector3.one)).ToList();
        Console.WriteLine($"spawn 2 Crates under Shelf: {string.Join(", ", onShelf.Select(Id))}");
        pool.DespawnAll(shelf);
        Console.WriteLine($"despawn all under Shelf: active {string.Join(", ", onShelf.Select(g => g.activeSelf))}");

        var list = new List<GameObject> { pool.Spawn(crate), pool.Spawn(crate) };
        Console.WriteLine($"spawn 2 Crates: {string.Join(", ", list.Select(Id))}");
        pool.DespawnAll(list);
        Console.WriteLine($"despawn all in the list: active {string.Join(", ", list.Select(g => g.activeSelf))}");

        GameObject rock = null;
        bool done = false;
        pool.SpawnAsync("Props/Rock.prefab", go => { rock = go; done = true; });
        // Pump keeps the engine going until the SpawnAsync callback sets done.
        Pump(() => done);
        // Unity's bool conversion on rock prints "nothing" when the callback delivered no object.
        Console.WriteLine($"spawn async Props/Rock.prefab from game_resources: {(rock ? rock.name + " " + Id(rock) : "nothing")}");

        // "pools" is a private field, so it is fetched through EngineHost.GetField and cast.
        foreach (var p in (List<Pool>)EngineHost.GetField(pool, "pools"))
            Console.WriteLine($"pool {p.poolName}: spawned [{string.Join(", ", p.spawned.Select(Id))}], despawned [{string.Join(", ", p.despawned.Select(Id))}]");
    }

    /// <summary>
    /// Instance ids tell apart objects that share a prefab name.
    /// </summary>
    static string Id(GameObject go) => "#" + go.GetInstanceID();

    /// <summary>The pool's prefabs: Crate (returned), Barrel at Resources path "Props/Barrel", and Rock in the
    /// bundle "game_resources", written to a folder that becomes the bundles' source.</summary>
    public static GameObject BuildPoolAssets()
    {
        EngineHost.RegisterResource("Props/Barrel", EngineHost.BuildAsset(() => new GameObject("Barrel")));
        // The async spawn above asks for "Props/Rock.prefab", which is the tail of this asset
        // path.
        const string rockPath = "Assets/ResourcesBundles/Props/Rock.prefab";
        EngineHost.RegisterResource(rockPath, EngineHost.BuildAsset(() => new GameObject("Rock")));
        string folder = Path.Combine(Path.GetTempPath(), "pool-bundles");
        Directory.CreateDirectory(folder);
        // The file is named after the bundle, and its JSON lists the one asset path the bundle
        // holds.
        File.WriteAllText(Path.Combine(folder, "game_resources"), "{\"name\": \"game_resources\", \"assets\": [\"" + rockPath + "\"]}");
        // The trailing slash makes the URI name the folder itself, so bundle names resolve inside
        // it.
        AssetBundleManager.SetSourceAssetBundleURL(new Uri(folder + "/").AbsoluteUri);
        return EngineHost.BuildAsset(() => new GameObject("Crate"));
    }
}
