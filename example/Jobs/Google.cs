/*
 * Drives the Google sign-in and friends screens against a simulated device and prints the state
 * after each action. SetUpDevice resets AndroidHost and fills in the accounts, the player and the
 * friends. Google builds the sign-in scene inside EngineHost.Build, subscribes printers to two
 * static events, then goes through connect, icon arrival, disconnect, account reload and panel
 * close before unsubscribing. Friends registers a builder for the GoogleFriends scene, loads it
 * additively and prints each row, reading its private fields by reflection. Both builders create
 * children through PlayChild and wire private fields with EngineHost.SetField.
 */
using System;
using System.Linq;
using GALMEZA.Portable.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Jobs
{
    /// <summary>google [account...]: GoogleServicesManager with its sign-in panel, the connection label and the
    /// HUD avatar: the panel's Connect, the icon arriving, Disconnect, the accounts dialog (YES), the panel's close.</summary>
    public static void Google(string[] args)
    {
        // Any arguments replace the default single account. SetUpDevice signs in with the first
        // one.
        var accounts = args.Length > 0 ? args : new[] { "player@gmail.com" };
        SetUpDevice(accounts);
        GoogleScene s = null;
        EngineHost.Build(() => s = BuildGoogleScene());
        // The delegates are kept in locals so the same instances can be removed at the end.
        // Otherwise these static events would keep printing in later jobs.
        Action succeeded = () => Console.WriteLine("OnConnectionSucseed"), closed = () => Console.WriteLine("PanelDisable");
        GoogleServicesManager.OnConnectionSucseed += succeeded;
        GoogleServicesUIController.PanelDisable += closed;
        EngineHost.Step();
        PrintGoogle("start", s);
        s.Connect.Press();
        EngineHost.Run(0.1f);
        PrintGoogle("panel's Connect", s);
        // This hands over the avatar texture as if the download had finished, once connected, so
        // the prints show whether the HUD and panel avatars picked it up.
        AndroidHost.Player.IconDownloaded(new Texture2D(96, 96) { name = "avatar.png" });
        PrintGoogle("icon arrived", s);
        s.Manager.Disconnect();
        PrintGoogle("Disconnect", s);
        // Accounts are reloaded after Disconnect, and Run gives the account flow time to complete
        // before the print.
        s.Manager.LoadAvalibleAccs();
        EngineHost.Run(0.1f);
        PrintGoogle("accounts dialog, YES", s);
        // The panel is reactivated first so the close press starts from a shown panel, which makes
        // its effect visible in the print.
        s.Panel.SetActive(true);
        s.Close.Press();
        PrintGoogle("panel's close", s);
        GoogleServicesManager.OnConnectionSucseed -= succeeded;
        GoogleServicesUIController.PanelDisable -= closed;
    }

    /// <summary>friends [friend...]: the GoogleFriends scene: connect, load the friends into the rows, send a gift
    /// request, open the inbox, disconnect, exit.</summary>
    public static void Friends(string[] args)
    {
        // Any arguments become the friends' names. Otherwise three defaults fill three of the
        // eight rows.
        SetUpDevice(new[] { "player@gmail.com" }, args.Length > 0 ? args : new[] { "Anna", "Boris", "Chen" });
        FriendsScene s = null;
        // The scene builder runs only when the scene loads, so s stays null until then. It must be
        // registered before LoadScene.
        EngineHost.RegisterScene(PlayServicesUIController.SCENE_NAME, () => s = BuildFriendsScene());
        SceneManager.LoadScene(PlayServicesUIController.SCENE_NAME, LoadSceneMode.Additive);
        // s is first used after this step, by which point the additive load is expected to have
        // run the builder.
        EngineHost.Step();
        s.Connect.Press();
        EngineHost.Run(0.1f);
        Console.WriteLine($"connect: {GooglePlayConnection.State} ({SA_StatusBar.text})");
        s.LoadFriends.Press();
        EngineHost.Run(0.1f);
        foreach (var row in s.Rows)
            Console.WriteLine($"row: {PlayField<Text>(row, "_id").text} {PlayField<Text>(row, "_name").text} {SpriteShown(PlayField<Image>(row, "_icon"))}");
        s.Gift.Press();
        s.Inbox.Press();
        // The second Connect press is printed without a Run, so the line shows its immediate
        // result.
        s.Connect.Press();
        Console.WriteLine($"connect: {GooglePlayConnection.State} ({SA_StatusBar.text})");
        s.Exit.Press();
        EngineHost.Run(0.1f);
        Console.WriteLine($"exit: GoogleFriends loaded {SceneManager.GetSceneByName(PlayServicesUIController.SCENE_NAME).isLoaded}");
    }

    /// <summary>
    /// Holds the references that BuildGoogleScene creates, so the job can press buttons and print
    /// labels and avatars.
    /// </summary>
    public class GoogleScene
    {
        public GoogleServicesManager Manager;
        public GoogleServicesUIController Panel;
        public Image PanelAvatar, Avatar;
        public Text Label;
        public Button Connect, Close;
    }

    /// <summary>The device's accounts (the first is picked at sign-in), the player, the friends (no photo for none).</summary>
    public static void SetUpDevice(string[] accounts, params string[] friends)
    {
        // The reset comes first so accounts, player and friends from an earlier job do not carry
        // over.
        AndroidHost.Reset();
        AndroidHost.Accounts = accounts.ToList();
        // FirstOrDefault gives null when the accounts array is empty.
        AndroidHost.Account = accounts.FirstOrDefault();
        AndroidHost.Player = new GooglePlayerTemplate("g-100", "Player");
        // Friend ids count up from g-101. For Anna, Boris and Chen they are g-101, g-102 and
        // g-103.
        AndroidHost.Friends = friends.Select((name, i) => new GooglePlayerTemplate("g-" + (101 + i), name)).ToList();
        // Each friend's icon is delivered up front, named after the friend, so rows can show a
        // sprite without waiting for a download.
        foreach (var friend in AndroidHost.Friends) friend.IconDownloaded(new Texture2D(32, 32) { name = friend.name + ".png" });
    }

    /// <summary>The sign-in panel (avatar, Connect and close buttons), GoogleServicesManager, the connection label
    /// with GooglePlayConnectionListener and the HUD avatar with GooglePlayUIController.</summary>
    public static GoogleScene BuildGoogleScene()
    {
        var s = new GoogleScene();
        var panel = new GameObject("SignInPanel");
        s.Panel = panel.AddComponent<GoogleServicesUIController>();
        // One call creates the panel avatar, stores it in the scene record and sets it as the
        // controller's _playerImage. It starts disabled, so SpriteShown reports none until a
        // sprite arrives.
        EngineHost.SetField(s.Panel, "_playerImage", s.PanelAvatar = PlayChild<Image>(panel, "Avatar"));
        s.PanelAvatar.enabled = false;
        s.Connect = PlayChild<Button>(panel, "Connect");
        s.Connect.onClick.AddListener(s.Panel.Connect);
        s.Close = PlayChild<Button>(panel, "Close");
        s.Close.onClick.AddListener(s.Panel.Disable);
        s.Manager = new GameObject("GoogleServices").AddComponent<GoogleServicesManager>();
        // The manager reaches the panel through this public field, so it has to point at the same
        // controller the buttons call.
        s.Manager._UiController = s.Panel;
        s.Label = new GameObject("ConnectionLabel").AddComponent<Text>();
        // The listener writes the connection state into the label through its private _text field,
        // and PrintGoogle reads it back.
        EngineHost.SetField(s.Label.gameObject.AddComponent<GooglePlayConnectionListener>(), "_text", s.Label);
        s.Avatar = new GameObject("HudAvatar").AddComponent<Image>();
        s.Avatar.enabled = false;
        // The HUD avatar starts disabled like the panel avatar, and GooglePlayUIController drives
        // it through its image field.
        s.Avatar.gameObject.AddComponent<GooglePlayUIController>().image = s.Avatar;
        return s;
    }

    /// <summary>
    /// Holds the friends panel controller, its eight rows and the five buttons the Friends job
    /// presses.
    /// </summary>
    public class FriendsScene
    {
        public GoogleFriendsUIController Controller;
        public FriendInfoPresenter[] Rows;
        public Button Connect, LoadFriends, Gift, Inbox, Exit;
    }

    /// <summary>The GoogleFriends scene: the friends panel with 8 rows and its buttons, the play services panel.</summary>
    public static FriendsScene BuildFriendsScene()
    {
        var s = new FriendsScene();
        var panel = new GameObject("FriendsPanel");
        s.Controller = panel.AddComponent<GoogleFriendsUIController>();
        // Eight rows are created, each with Id, Name and Icon children stored in the row's private
        // fields. The Friends job reads these fields back through PlayField.
        s.Rows = Enumerable.Range(0, 8).Select(i =>
        {
            var row = PlayChild<FriendInfoPresenter>(panel, "Row" + i);
            EngineHost.SetField(row, "_id", PlayChild<Text>(row.gameObject, "Id"));
            EngineHost.SetField(row, "_name", PlayChild<Text>(row.gameObject, "Name"));
            EngineHost.SetField(row, "_icon", PlayChild<Image>(row.gameObject, "Icon"));
            return row;
        }).ToArray();
        s.Controller.rows = s.Rows;
        (s.Connect = PlayChild<Button>(panel, "Connect")).onClick.AddListener(s.Controller.ConncetButtonPress);
        (s.LoadFriends = PlayChild<Button>(panel, "LoadFriends")).onClick.AddListener(s.Controller.LoadFriendsList);
        // Only the LoadFriends button is listed as depending on the connection.
        s.Controller.ConnectionDependedntButtons = new[] { s.LoadFriends };
        var services = new GameObject("PlayServicesPanel").AddComponent<PlayServicesUIController>();
        // The services panel's private _icon gets a 64x64 texture.
        EngineHost.SetField(services, "_icon", new Texture2D(64, 64) { name = "pie.png" });
        (s.Gift = PlayChild<Button>(services.gameObject, "Gift")).onClick.AddListener(services.SendGiftRequest);
        (s.Inbox = PlayChild<Button>(services.gameObject, "Inbox")).onClick.AddListener(services.OpenInbox);
        (s.Exit = PlayChild<Button>(services.gameObject, "Exit")).onClick.AddListener(services.Exit);
        return s;
    }

    /// <summary>
    /// Passing false to SetParent keeps the new child's local position, rotation and scale as
    /// created.
    /// </summary>
    static T PlayChild<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A direct cast, so a field holding another type throws InvalidCastException.
    /// </summary>
    static T PlayField<T>(object target, string field) => (T)EngineHost.GetField(target, field);

    /// <summary>
    /// Returns the sprite's name only when the Image is enabled and has a sprite. A disabled image
    /// with a sprite still prints "none".
    /// </summary>
    public static string SpriteShown(Image image) => image.enabled && image.sprite != null ? image.sprite.name : "none";

    /// <summary>
    /// One line per step: connection state, whether the panel object is active, the label text,
    /// then both avatars.
    /// </summary>
    static void PrintGoogle(string step, GoogleScene s) =>
        Console.WriteLine($"{step}: {GooglePlayConnection.State}, panel {(s.Panel.gameObject.activeSelf ? "shown" : "hidden")}, " +
                          $"label \"{s.Label.text}\", avatar {SpriteShown(s.Avatar)}, panel avatar {SpriteShown(s.PanelAvatar)}");
}
