using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GALMEZA.Game;
using GALMEZA.Game.Build;
using GALMEZA.Game.DataBase;
using GALMEZA.Game.Person;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Portable.Pool;
using GALMEZA.Services.Cloud;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Jobs
{
    /// <summary>save slot x,y,z...: a new game in the slot; buildings placed at the points (a Hut, a Fence, ...);
    /// the timed save writes them and the keys.</summary>
    public static void Save(string[] args)
    {
        var s = StartSaveSlot(int.Parse(args[0]), newGame: true);
        for (int i = 1; i < args.Length; i++)
        {
            var p = args[i].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            PlaceBuilding(i % 2 == 1 ? "Hut" : "Fence", new Vector3(p[0], p[1], p[2]), Quaternion.Euler(0, 45 * i, 0));
        }
        PrintBuildings(s);
        EngineHost.RunUntil(() => s.Controller.IsSessionSaved, 200, 1f);
        Console.WriteLine($"timed save at {Time.time:F0}s: " + string.Join(", ", new[] { "SaveSlot", "Location" }
            .Select(f => f + SaveController.GlobalSaveId).Where(f => File.Exists(SaveController.LoadPath + f))));
        SaveController.OnSave -= WriteGameKeys;
    }

    /// <summary>load slot: the slot's game started again: its buildings and keys come back.</summary>
    public static void Load(string[] args)
    {
        var s = StartSaveSlot(int.Parse(args[0]), newGame: false);
        PrintBuildings(s);
        SaveController.OnSave -= WriteGameKeys;
    }

    /// <summary>respawn seconds: a bush that comes back after the seconds and a rock that does not, both taken
    /// and saved; the island loaded again now and after the seconds (the device's clock).</summary>
    public static void Respawn(string[] args)
    {
        float seconds = float.Parse(args[0], CultureInfo.InvariantCulture);
        SaveController.GlobalSaveId = 0;
        var island = LoadIsland(seconds);
        foreach (var m in island) m.Save(0);
        Console.WriteLine("saved: " + string.Join(", ", SaveController.SavedKeys.CurrentRecords.Keys.Cast<string>().Select(k => k + " = " + SaveController.GetKey<string>(k, 0))));
        PrintIsland("loaded at once", LoadIsland(seconds));
        Thread.Sleep(TimeSpan.FromSeconds(seconds + 1));
        PrintIsland($"loaded {seconds + 1}s later", LoadIsland(seconds));
    }

    /// <summary>cloud: signs in (nothing in the cloud yet: the loader panel waits, Cancel drops it), places a
    /// building, writes a record to the game database and saves, lists the cloud, signs out, deletes the local files, signs in again and prints what came back.</summary>
    public static void Cloud(string[] args)
    {
        SetUpDevice(new[] { "player@gmail.com" });
        GoogleScene g = null;
        EngineHost.Build(() => g = BuildGoogleScene());
        var s = StartSaveSlot(0, newGame: true);
        g.Manager.Connect();
        EngineHost.Run(0.1f);
        Console.WriteLine($"signed in: loader panel {Shown(s.LoaderPanel)}, pending {CloudServicesManager.Instance.waitForLoad.Count}");
        s.LoaderPanel.CancelFetching();
        Console.WriteLine($"cancel: loader panel {Shown(s.LoaderPanel)}, pending {CloudServicesManager.Instance.waitForLoad.Count}");
        PlaceBuilding("Hut", new Vector3(1, 0, 2), Quaternion.identity);
        DataBaseManager.GameDataBase.InsertOrReplaceCache(new UltimateData { Id = 1 });
        s.Controller.SaveAll(0);
        EngineHost.Run(0.1f);
        CloudServicesManager.Instance.LoadAvalibleData(null);
        EngineHost.Run(0.1f);
        Console.WriteLine("cloud: " + string.Join(", ", GooglePlaySavedGamesManager.Instance.AvailableGameSaves.Select(m => m.Title)));
        g.Manager.Disconnect();
        DataBaseManager.GameDataBase.CloseConnection();
        foreach (var file in s.Cloud.saveFiles.Values) File.Delete(file);
        Console.WriteLine("local files deleted: " + LocalFiles(s));
        Action fetching = () => Console.WriteLine($"signed in again: loader panel {Shown(s.LoaderPanel)}, pending {CloudServicesManager.Instance.waitForLoad.Count}");
        GoogleServicesManager.OnConnectionSucseed += fetching;
        g.Manager.Connect();
        EngineHost.Run(0.1f);
        GoogleServicesManager.OnConnectionSucseed -= fetching;
        Console.WriteLine($"fetched: loader panel {Shown(s.LoaderPanel)}, files: {LocalFiles(s)}");
        SaveController.OnSave -= WriteGameKeys;
    }

    public class SaveScene
    {
        public SaveController Controller;
        public CloudSavesLoader Cloud;
        public CloudLoaderUIController LoaderPanel;
    }

    /// <summary>Chooses the slot, registers the building prefabs (BuildPrimitives/Hut, Fence), builds the save
    /// scene (SaveController, CloudSavesLoader with its panel, the player) and steps its first frame: the player
    /// starts. The game's keys (Buildings, PlayTime) are written on each save.</summary>
    public static SaveScene StartSaveSlot(int slot, bool newGame)
    {
        SaveController.GlobalSaveId = slot;
        GlobalGameManager.IsNewGame = newGame;
        foreach (var name in new[] { "Hut", "Fence" })
            EngineHost.RegisterResource(SaveController.resoursesPath + name, EngineHost.BuildAsset(() =>
            {
                var prefab = new GameObject(name);
                prefab.AddComponent<InstanceSave>();
                prefab.AddComponent<BuildObject>();
                return prefab;
            }));
        var s = new SaveScene();
        EngineHost.Build(() =>
        {
            s.Controller = new GameObject("SaveController").AddComponent<SaveController>();
            s.LoaderPanel = new GameObject("CloudLoaderPanel").AddComponent<CloudLoaderUIController>();
            s.Cloud = new GameObject("CloudSavesLoader").AddComponent<CloudSavesLoader>();
            EngineHost.SetField(s.Cloud, "uiController", s.LoaderPanel);
            new GameObject("Player").AddComponent<PlayerStats>();
        });
        SaveController.OnSave -= WriteGameKeys;
        SaveController.OnSave += WriteGameKeys;
        EngineHost.Step();
        return s;
    }

    public static void WriteGameKeys(int slot)
    {
        SaveController.WriteKey("Buildings", SaveController.Instance.objects.Count, slot);
        SaveController.WriteKey("PlayTime", Time.time, slot);
    }

    /// <summary>Spawns a building from BuildPrimitives/ and places it as the player would.</summary>
    public static GameObject PlaceBuilding(string name, Vector3 position, Quaternion rotation)
    {
        var go = SmartPool.Instance.Spawn(SaveController.resoursesPath + name);
        go.transform.position = position;
        go.transform.rotation = rotation;
        var building = go.GetComponent<BuildObject>();
        building.Place(building.InstanceSave, false);
        return go;
    }

    static void PrintBuildings(SaveScene s)
    {
        foreach (var pair in s.Controller.objects)
            Console.WriteLine($"building {pair.Value.name} at {pair.Value.transform.position} rotation {pair.Value.transform.eulerAngles} handler {pair.Value.GetComponent<InstanceSave>().HandlerId}");
        foreach (DictionaryEntry key in SaveController.SavedKeys.CurrentRecords)
            Console.WriteLine($"key {key.Key} = {key.Value} ({key.Value.GetType().Name})");
    }

    /// <summary>Loads the Island scene (a session): a bush coming back after the seconds (handler 101), a rock
    /// that does not (102), as the scene file holds them; the pool is there.</summary>
    public static RespawnModule[] LoadIsland(float seconds)
    {
        RespawnModule[] island = null;
        EngineHost.RegisterScene("Island", () =>
        {
            island = new[] { ("Bush", 101, seconds), ("Rock", 102, 0f) }.Select(o =>
            {
                var module = new GameObject(o.Item1).AddComponent<RespawnModule>();
                module.HandlerId = o.Item2;
                module.InitializeRespawn(o.Item3);
                return module;
            }).ToArray();
        });
        _ = SmartPool.Instance;
        SceneManager.LoadScene("Island");
        EngineHost.Step();
        return island;
    }

    static void PrintIsland(string step, RespawnModule[] island)
    {
        foreach (var m in island) m.Load(0);
        Console.WriteLine($"{step}: " + string.Join(", ", island.Select(m =>
            $"{m.name} {(m.gameObject.activeSelf ? "there" : "gone")} (key {(SaveController.HasKey(m.Scene + m.HandlerId, 0) ? "kept" : "deleted")})")));
    }

    static string Shown(Component c) => c.gameObject.activeSelf ? "shown" : "hidden";

    static string LocalFiles(SaveScene s) =>
        string.Join(", ", s.Cloud.saveFiles.Values.Select(f => $"{Path.GetFileName(f)} {(File.Exists(f) ? new FileInfo(f).Length + " bytes" : "missing")}"));
}
