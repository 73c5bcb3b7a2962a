/*
 * Drives the Google sign-in panel and the friends scene through a faked device. Each test sets up
 * the device's accounts, builds the scene inside EngineHost, presses its buttons and runs short
 * stretches of time. It then checks the panel, label and avatars, along with what reached the
 * static success and PanelDisable events and the engine log. Those events are counted in instance
 * fields, so the handlers are added in the constructor and removed again in Dispose.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class GoogleTests : GameTest
    {
        readonly List<string> _log = new List<string>();
        int _succeeded, _closed;

        /// <summary>
        /// Subscriptions to static events outlive this test instance. Without the removals in
        /// Dispose, handlers of earlier tests would keep adding to their own counters and keep
        /// those instances reachable.
        /// </summary>
        public GoogleTests()
        {
            Application.logMessageReceived += Log;
            GoogleServicesManager.OnConnectionSucseed += Succeeded;
            GoogleServicesUIController.PanelDisable += Closed;
        }

        void Log(string message, string stack, LogType type) => _log.Add(message);
        void Succeeded() => _succeeded++;
        void Closed() => _closed++;

        public override void Dispose()
        {
            Application.logMessageReceived -= Log;
            GoogleServicesManager.OnConnectionSucseed -= Succeeded;
            GoogleServicesUIController.PanelDisable -= Closed;
            base.Dispose();
        }

        /// <summary>
        /// Builds the sign-in scene for the given accounts and steps one frame before handing it
        /// back, so each test starts from a scene that has already run once.
        /// </summary>
        static Jobs.GoogleScene Scene(params string[] accounts)
        {
            Jobs.SetUpDevice(accounts);
            Jobs.GoogleScene s = null;
            EngineHost.Build(() => s = Jobs.BuildGoogleScene());
            EngineHost.Step();
            return s;
        }

        [Fact]
        public void SignInHidesThePanelAndTheAccountsDialogSignsInTheLastAccount()
        {
            var s = Scene("a@gmail.com", "b@gmail.com");
            Assert.True(s.Panel.gameObject.activeSelf);
            int callbacks = 0;
            s.Manager.Connect(() => callbacks++);
            EngineHost.Run(0.1f);
            Assert.False(s.Panel.gameObject.activeSelf);
            Assert.Equal("Connected!", s.Label.text);
            Assert.Equal((1, 1), (_succeeded, callbacks));

            // After a disconnect, LoadAvalibleAccs signs in on its own with the last of the two
            // accounts. The success event fires a second time but the callback given to Connect
            // does not, hence (2, 1).
            s.Manager.Disconnect();
            Assert.False(GooglePlayConnection.Instance.IsConnected);
            s.Manager.LoadAvalibleAccs();
            EngineHost.Run(0.1f);
            Assert.True(GooglePlayConnection.Instance.IsConnected);
            Assert.Contains("[PlayGames] signed in: b@gmail.com", _log);
            Assert.Equal((2, 1), (_succeeded, callbacks));

            // The panel is shown again by hand so the close button has something to hide;
            // PanelDisable then fires exactly once.
            s.Panel.SetActive(true);
            s.Close.Press();
            Assert.False(s.Panel.gameObject.activeSelf);
            Assert.Equal(1, _closed);
        }

        [Fact]
        public void FailedSignInShowsItsCodeAndRaisesNoSuccess()
        {
            var s = Scene("a@gmail.com");
            // Set before pressing Connect so this sign-in fails with code 7. The panel stays up,
            // and the label carries the code.
            AndroidHost.SignInFailCode = 7;
            s.Connect.Press();
            EngineHost.Run(0.1f);
            Assert.Equal("Connection failed with code: 7", s.Label.text);
            Assert.True(s.Panel.gameObject.activeSelf);
            Assert.Equal(0, _succeeded);
        }

        [Fact]
        public void TheProfilePictureShowsAtSignIn()
        {
            var s = Scene("a@gmail.com");
            var icon = new Texture2D(8, 8);
            // The icon is delivered before sign-in, and both the small avatar and the panel avatar
            // end up with that very texture.
            AndroidHost.Player.IconDownloaded(icon);
            s.Connect.Press();
            EngineHost.Run(0.1f);
            Assert.Same(icon, s.Avatar.sprite.texture);
            Assert.Same(icon, s.PanelAvatar.sprite.texture);
        }

        [Fact]
        public void TheProfilePictureThatArrivesLateShows()
        {
            var s = Scene("a@gmail.com");
            s.Connect.Press();
            EngineHost.Run(0.1f);
            Assert.Equal("none", Jobs.SpriteShown(s.Avatar));
            var icon = new Texture2D(8, 8);
            // No frames run after the late icon arrives: the avatar takes the texture and is
            // enabled within the IconDownloaded call itself.
            AndroidHost.Player.IconDownloaded(icon);
            Assert.Same(icon, s.Avatar.sprite.texture);
            Assert.True(s.Avatar.enabled);
        }

        [Fact]
        public void FriendsFillAtMostEightRowsAndExitUnloadsTheScene()
        {
            // Nine friends against eight rows means the ninth is left out. Row i shows id g-(101 +
            // i), the i-th name and that name's png icon. The rows' text and image fields are read
            // by field name.
            var names = Enumerable.Range(1, 9).Select(i => "F" + i).ToArray();
            Jobs.SetUpDevice(new[] { "a@gmail.com" }, names);
            Jobs.FriendsScene s = null;
            EngineHost.RegisterScene(PlayServicesUIController.SCENE_NAME, () => s = Jobs.BuildFriendsScene());
            SceneManager.LoadScene(PlayServicesUIController.SCENE_NAME, LoadSceneMode.Additive);
            EngineHost.Step();
            s.Connect.Press();
            EngineHost.Run(0.1f);
            s.LoadFriends.Press();
            EngineHost.Run(0.1f);
            for (int i = 0; i < 8; i++)
            {
                Assert.Equal("g-" + (101 + i), ((UnityEngine.UI.Text)EngineHost.GetField(s.Rows[i], "_id")).text);
                Assert.Equal(names[i], ((UnityEngine.UI.Text)EngineHost.GetField(s.Rows[i], "_name")).text);
                Assert.Equal(names[i] + ".png", Jobs.SpriteShown((UnityEngine.UI.Image)EngineHost.GetField(s.Rows[i], "_icon")));
            }

            s.Gift.Press();
            s.Inbox.Press();
            Assert.Contains("[PlayGames] request sent: Gift, 1 day(s), \"Here is some pie\", payload ITEM_ID", _log);
            Assert.Contains("[PlayGames] requests inbox shown", _log);
            // With the player signed in, Connect acts as a toggle and disconnects. Exit then
            // unloads the friends scene after a frame.
            s.Connect.Press();
            Assert.False(GooglePlayConnection.Instance.IsConnected);
            s.Exit.Press();
            EngineHost.Run(0.1f);
            Assert.False(SceneManager.GetSceneByName(PlayServicesUIController.SCENE_NAME).isLoaded);
        }
    }
}
