// Stand-in for the Android Native plug-in's Play Games part: sign-in, the player, friends, game requests and
// saved-game snapshots (files in a folder standing for the cloud). What Google's side and the device would give
// comes from the host (AndroidHost); answers come a frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine;

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public enum GPGameRequestType { Gift = 1, Wish = 2 }

/// <summary>Stand-in only: the host plays the device and Google's side.</summary>
public static class AndroidHost
{
    /// <summary>The device's Google accounts.</summary>
    public static List<string> Accounts = new List<string>();
    /// <summary>The account the player picks when Connect() asks (none: sign-in fails with code 4, sign-in required).</summary>
    public static string Account;
    /// <summary>Non-zero: every sign-in fails with this code.</summary>
    public static int SignInFailCode;
    /// <summary>The signed-in player's profile.</summary>
    public static GooglePlayerTemplate Player;
    public static List<GooglePlayerTemplate> Friends = new List<GooglePlayerTemplate>();
    /// <summary>The button the player taps in a dialog.</summary>
    public static AndroidDialogResult DialogAnswer = AndroidDialogResult.YES;
    /// <summary>The folder standing for the cloud's saved games: a folder per snapshot title
    /// (setting PLAY_GAMES_CLOUD_PATH; default PlayGamesCloud in the persistent data folder).</summary>
    public static string CloudFolder =>
        Environment.GetEnvironmentVariable("PLAY_GAMES_CLOUD_PATH") ?? Path.Combine(Application.persistentDataPath, "PlayGamesCloud");

    /// <summary>Signs out and forgets the host's choices.</summary>
    public static void Reset()
    {
        Accounts = new List<string>();
        Account = null;
        SignInFailCode = 0;
        Player = null;
        Friends = new List<GooglePlayerTemplate>();
        DialogAnswer = AndroidDialogResult.YES;
        GooglePlayConnection.Instance.Disconnect();
        GooglePlayManager.Instance.friendsList.Clear();
    }
}

public class GooglePlayConnectionResult
{
    public int code { get; }
    public bool IsSuccess => code == 0;
    public GooglePlayConnectionResult(int code) { this.code = code; }
}

public class GooglePlayResult
{
    public bool IsSucceeded { get; }
    public string Message { get; }
    public GooglePlayResult(bool succeeded, string message) { IsSucceeded = succeeded; Message = message; }
}

public class GooglePlayerTemplate
{
    public string playerId { get; }
    public string name { get; }
    public bool hasIconImage { get; set; }
    public bool hasHiResImage { get; set; }
    public Texture2D icon { get; private set; }
    public Texture2D image { get; set; }
    public event Action<Texture2D> SmallPhotoLoaded;

    public GooglePlayerTemplate(string playerId, string name) { this.playerId = playerId; this.name = name; }

    /// <summary>Stand-in only: the small photo's download ends with this texture.</summary>
    public void IconDownloaded(Texture2D texture)
    {
        icon = texture;
        hasIconImage = true;
        SmallPhotoLoaded?.Invoke(texture);
    }
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
    public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;
    public bool IsConnected => State == GPConnectionState.STATE_CONNECTED;

    public void Connect() => Connect(AndroidHost.Account);

    /// <summary>Signs the account in (or fails with the host's code); ignored while connected or connecting.</summary>
    public void Connect(string accountName)
    {
        if (State == GPConnectionState.STATE_CONNECTED || State == GPConnectionState.STATE_CONNECTING) return;
        State = GPConnectionState.STATE_CONNECTING;
        StartCoroutine(Later(() =>
        {
            if (State != GPConnectionState.STATE_CONNECTING) return;
            int code = AndroidHost.SignInFailCode != 0 ? AndroidHost.SignInFailCode : accountName == null ? 4 : 0;
            State = code == 0 ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
            if (code == 0)
            {
                Debug.Log("[PlayGames] signed in: " + accountName);
                GooglePlayManager.Instance.PlayerLoaded(AndroidHost.Player);
            }
            ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult(code));
        }));
    }

    public void Disconnect()
    {
        State = GPConnectionState.STATE_DISCONNECTED;
        GooglePlayManager.Instance.PlayerLoaded(null);
    }
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayerTemplate> OnPlayerDataRecived;
    public static event Action<List<string>> ActionAvailableDeviceAccountsLoaded;

    readonly Dictionary<string, GooglePlayerTemplate> _players = new Dictionary<string, GooglePlayerTemplate>();
    public GooglePlayerTemplate player { get; private set; }
    public List<string> deviceGoogleAccountList { get; } = new List<string>();
    public List<string> friendsList { get; } = new List<string>();

    internal void PlayerLoaded(GooglePlayerTemplate loaded)
    {
        player = loaded;
        if (loaded == null) return;
        _players[loaded.playerId] = loaded;
        OnPlayerDataRecived?.Invoke(loaded);
    }

    public GooglePlayerTemplate GetPlayerById(string playerId) => _players.TryGetValue(playerId, out var p) ? p : null;

    public void RetrieveDeviceGoogleAccounts() => StartCoroutine(Later(() =>
    {
        deviceGoogleAccountList.Clear();
        deviceGoogleAccountList.AddRange(AndroidHost.Accounts);
        ActionAvailableDeviceAccountsLoaded?.Invoke(deviceGoogleAccountList);
    }));

    /// <summary>Loads the signed-in player's friends; signed out, nothing loads.</summary>
    public void LoadFriends() => StartCoroutine(Later(() =>
    {
        if (!GooglePlayConnection.Instance.IsConnected) return;
        friendsList.Clear();
        foreach (var friend in AndroidHost.Friends)
        {
            _players[friend.playerId] = friend;
            friendsList.Add(friend.playerId);
        }
    }));

    /// <summary>Play Games' own screen where the player picks who receives the request.</summary>
    public void SendGiftRequest(GPGameRequestType type, int requestLifetimeDays, Texture2D icon, string description, string playload) =>
        Debug.Log($"[PlayGames] request sent: {type}, {requestLifetimeDays} day(s), \"{description}\", payload {playload}");

    public void ShowRequestsAccepDialog() => Debug.Log("[PlayGames] requests inbox shown");
}

public class GP_SnapshotMeta
{
    public string Title { get; set; }
    public string Description { get; set; }
    public string CoverImageUrl { get; set; } = "";
    public long LastModifiedTimestamp { get; set; }
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta { get; set; }
    public byte[] bytes { get; set; }
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    public GP_Snapshot Snapshot { get; }
    public bool isSuccess => IsSucceeded;
    public GP_SpanshotLoadResult(GP_Snapshot snapshot, string message) : base(snapshot != null, message) { Snapshot = snapshot; }
}

/// <summary>Saved games of the signed-in player; signed out, every call fails.</summary>
public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
    public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded;

    public List<GP_SnapshotMeta> AvailableGameSaves { get; private set; } = new List<GP_SnapshotMeta>();

    static bool SignedIn => GooglePlayConnection.Instance.IsConnected;
    static string Folder(string title) => Path.Combine(AndroidHost.CloudFolder, title);

    static GP_Snapshot Read(string title)
    {
        string data = Path.Combine(Folder(title), "data");
        if (!File.Exists(data)) return null;
        var meta = new GP_SnapshotMeta
        {
            Title = title,
            Description = File.ReadAllText(Path.Combine(Folder(title), "description")),
            LastModifiedTimestamp = new DateTimeOffset(File.GetLastWriteTimeUtc(data)).ToUnixTimeMilliseconds()
        };
        return new GP_Snapshot { meta = meta, bytes = File.ReadAllBytes(data) };
    }

    /// <summary>Play Games' saved-games screen: lists the snapshots' titles.</summary>
    public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow, bool allowAddButton, bool allowDelete) =>
        Debug.Log($"[PlayGames] {title}: " + string.Join(", ", AvailableGameSaves.Take(maxNumberOfSavedGamesToShow).Select(m => m.Title)));

    /// <summary>Writes (or overwrites) the snapshot with this title; the cover image is not kept.</summary>
    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, byte[] data, long playedTime) => StartCoroutine(Later(() =>
    {
        if (SignedIn)
        {
            Directory.CreateDirectory(Folder(name));
            File.WriteAllBytes(Path.Combine(Folder(name), "data"), data);
            File.WriteAllText(Path.Combine(Folder(name), "description"), description);
        }
        var snapshot = SignedIn ? Read(name) : null;
        ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(snapshot, snapshot != null ? "Saved " + name : "Not signed in"));
    }));

    public void LoadSpanshotByName(string name) => StartCoroutine(Later(() =>
    {
        var snapshot = SignedIn ? Read(name) : null;
        ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult(snapshot, snapshot != null ? "Loaded " + name : "No snapshot " + name));
    }));

    public void LoadAvailableSavedGames() => StartCoroutine(Later(() =>
    {
        if (SignedIn)
            AvailableGameSaves = Directory.Exists(AndroidHost.CloudFolder)
                ? Directory.GetDirectories(AndroidHost.CloudFolder).OrderBy(d => d).Select(d => Read(Path.GetFileName(d))?.meta).Where(m => m != null).ToList()
                : new List<GP_SnapshotMeta>();
        ActionAvailableGameSavesLoaded?.Invoke(new GooglePlayResult(SignedIn, SignedIn ? "Loaded" : "Not signed in"));
    }));
}
