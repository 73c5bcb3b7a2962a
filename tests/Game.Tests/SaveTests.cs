/*
 * Covers the save system from end to end. It checks timed saves of placed buildings and keys and
 * their reload, respawn timers that survive a culture change, and cloud upload and restore tied to
 * sign-in. It also checks cloud load callbacks, keys kept apart by slot, the type list of the
 * binary save file, and value conversion in GetKey. Tests that touch keys set the static
 * SaveController.GlobalSaveId themselves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using GALMEZA.Game.SaveLoadModule;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : GameTest
    {
        public override void Dispose()
        {
            // OnSave is a static event, and removing the handler keeps it from firing in tests
            // that run later.
            SaveController.OnSave -= Jobs.WriteGameKeys;
            base.Dispose();
        }

        [Fact]
        public void TimedSaveWritesBuildingsAndKeysThatLoadBringsBack()
        {
            var s = Jobs.StartSaveSlot(2, newGame: true);
            Jobs.PlaceBuilding("Hut", new Vector3(1, 0, 2), Quaternion.Euler(0, 45, 0));
            Jobs.PlaceBuilding("Fence", new Vector3(-3, 0, 4), Quaternion.Euler(0, 90, 0));
            // Positions are copied by object id before the save, so the reload can be compared
            // against them.
            var saved = s.Controller.objects.ToDictionary(p => p.Key, p => p.Value.transform.position);
            // After SAVE_RATE - 1 seconds in 1 second steps no save exists yet. Two more seconds
            // pass the save interval, and the slot is written.
            EngineHost.Run(SaveController.SAVE_RATE - 1, 1f);
            Assert.False(SaveController.IsSaveExist(2));
            EngineHost.Run(2, 1f);
            Assert.True(SaveController.IsAnySaveExist());

            EngineHost.UnloadScenes();
            s = Jobs.StartSaveSlot(2, newGame: false);
            Assert.Equal(saved.Keys.OrderBy(k => k), s.Controller.objects.Keys.OrderBy(k => k));
            foreach (var pair in s.Controller.objects)
            {
                Assert.Equal(saved[pair.Key], pair.Value.transform.position);
                Assert.Equal(pair.Key, pair.Value.GetComponent<InstanceSave>().HandlerId);
            }
            Assert.Equal("Fence", s.Controller.objects.Values.Single(g => g.transform.position.x < 0).name);
            // Euler angles are compared to three decimal places, so the 90 degree turn about y
            // must survive the save.
            Assert.Equal(90, s.Controller.objects.Values.Single(g => g.name == "Fence").transform.eulerAngles.y, 3);
            Assert.Equal(2, SaveController.GetKey<int>("Buildings", 2));

            SaveController.DeleteSave(2);
            Assert.False(SaveController.IsAnySaveExist());
        }

        [Fact]
        public void RespawnTimerDespawnsUntilItsTimeAndARockWithoutRespawnStaysGone()
        {
            SaveController.GlobalSaveId = 0;
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Saved under one culture, loaded under another.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                foreach (var m in Jobs.LoadIsland(1)) m.Save(0);
                // th-TH uses the Thai Buddhist calendar by default, so its years differ from
                // en-US, and the reload must still see the same respawn time.
                CultureInfo.CurrentCulture = new CultureInfo("th-TH");
                var island = Jobs.LoadIsland(1);
                foreach (var m in island) m.Load(0);
                Assert.All(island, m => Assert.False(m.gameObject.activeSelf));

                // This is a real sleep, not engine steps, because the respawn time is expected to
                // pass in wall-clock time within 1.1 seconds.
                Thread.Sleep(1100);
                island = Jobs.LoadIsland(1);
                foreach (var m in island) m.Load(0);
                Assert.True(island[0].gameObject.activeSelf);
                // Once the first object respawns, its Island101 key is gone from slot 0. The
                // second object has no respawn and stays inactive.
                Assert.False(SaveController.HasKey("Island101", 0));
                Assert.False(island[1].gameObject.activeSelf);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void CloudSavesUploadWhileSignedInAndComeBackOnSignIn()
        {
            Jobs.SetUpDevice(new[] { "a@gmail.com" });
            Jobs.GoogleScene g = null;
            EngineHost.Build(() => g = Jobs.BuildGoogleScene());
            var s = Jobs.StartSaveSlot(0, newGame: true);
            g.Manager.Connect();
            EngineHost.Run(0.1f);
            // Connecting starts a fetch that shows the loader panel. Cancelling it empties the
            // wait list and hides the panel.
            Assert.True(s.LoaderPanel.gameObject.activeSelf);
            s.LoaderPanel.CancelFetching();
            Assert.Empty(CloudServicesManager.Instance.waitForLoad);
            Assert.False(s.LoaderPanel.gameObject.activeSelf);

            g.Manager.Disconnect();
            Jobs.PlaceBuilding("Hut", Vector3.one, Quaternion.identity);
            s.Controller.SaveAll(0);
            EngineHost.Run(0.1f);
            // Saving while signed out must not create the cloud folder at all.
            Assert.False(Directory.Exists(AndroidHost.CloudFolder));
            g.Manager.Connect();
            EngineHost.Run(0.1f);
            s.Controller.SaveAll(0);
            EngineHost.Run(0.1f);
            CloudServicesManager.Instance.LoadAvalibleData(null);
            EngineHost.Run(0.1f);
            Assert.True(CloudServicesManager.Instance.HasData("Location0", null));
            // The local save files are read into memory so the restore can be compared byte for
            // byte.
            var local = s.Cloud.saveFiles.Values.ToDictionary(f => f, File.ReadAllBytes);
            g.Manager.Disconnect();
            // The database connection is closed before the save files are deleted below.
            GALMEZA.Game.DataBase.DataBaseManager.GameDataBase.CloseConnection();
            foreach (var file in local.Keys) File.Delete(file);

            // Signing in again with the files gone must bring them back from the cloud unchanged
            // and leave no loader panel open.
            g.Manager.Connect();
            EngineHost.Run(0.1f);
            foreach (var file in local) Assert.Equal(file.Value, File.ReadAllBytes(file.Key));
            Assert.False(s.LoaderPanel.gameObject.activeSelf);
        }

        [Fact]
        public void ALoadAfterAFailedOneAnswersItsOwnCallback()
        {
            Jobs.SetUpDevice(new[] { "a@gmail.com" });
            GooglePlayConnection.Instance.Connect();
            EngineHost.Run(0.1f);
            var answered = new List<string>();
            // This load comes before anything is stored under Notes. Its callback is expected
            // never to run, not even after the later load succeeds.
            CloudServicesManager.Instance.LoadData("Notes", r => answered.Add("first"));
            EngineHost.Run(0.1f);
            CloudServicesManager.Instance.SaveData("Notes", "text");
            EngineHost.Run(0.1f);
            CloudServicesManager.Instance.LoadData("Notes", r => answered.Add("second"));
            EngineHost.Run(0.1f);
            Assert.Equal(new[] { "second" }, answered);
        }

        [Fact]
        public void AKeyOfOneSlotIsNotReadUnderAnother()
        {
            SaveController.GlobalSaveId = 0;
            // A key written for slot 0 is not found under slot 1, yet it still reads back as 5
            // once slot 0 is selected again.
            SaveController.WriteKey("Wood", 5, 0);
            SaveController.GlobalSaveId = 1;
            Assert.False(SaveController.HasKey("Wood", 1));
            SaveController.GlobalSaveId = 0;
            Assert.Equal(5, SaveController.GetKey<int>("Wood", 0));
        }

        [Fact]
        public void TheSaveFileRefusesATypeNotOnItsList()
        {
            var file = new BinSaveToFile(Path.Combine(DataPath, "SaveSlot5"));
            // Guid is not on the file's list of types, so writing succeeds but Load throws a
            // SerializationException.
            file.SetKey("Id", Guid.NewGuid());
            file.WriteAll();
            Assert.Throws<SerializationException>(() => file.Load());
        }

        [Fact]
        public void GetKeyConvertsTheStoredValue()
        {
            SaveController.GlobalSaveId = 3;
            // A double read back as a float and a string read back as an int show that GetKey
            // converts the stored value to the requested type.
            SaveController.WriteKey("Gold", 2.5, 3);
            SaveController.WriteKey("Level", "7", 3);
            Assert.Equal(2.5f, SaveController.GetKey<float>("Gold", 3));
            Assert.Equal(7, SaveController.GetKey<int>("Level", 3));
        }
    }
}
