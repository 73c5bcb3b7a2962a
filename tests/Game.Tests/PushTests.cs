/*
 * Checks the remote config controller and the push controller against Firebase test doubles.
 * Remote values are published from a JSON file in the test's data folder, then fetched, activated
 * and saved as XML, and read from that save when a later fetch fails. Delivered messages reach a
 * list through PushController's static event. Local pushes go to AndroidNotificationManager, with
 * fire times moved out of quiet hours. Dispose undoes the subscription, the started controller
 * with its local pushes, and the published file, since all of these sit in static state that later
 * tests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using GALMEZA.Services.Push;
using GALMEZA.Services.Push.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PushTests : GameTest
    {
        readonly List<RemoteData> _received = new List<RemoteData>();
        readonly OnMessageRecievedDelegate _onMessage;
        PushController _push;

        /// <summary>
        /// Remote config state is static, so it is reset before each test. The handler is kept in a
        /// field so Dispose removes the same delegate that was added.
        /// </summary>
        public PushTests()
        {
            FirebaseRemoteConfig.ResetForNewRun();
            _onMessage = _received.AddRange;
            PushController.OnRemoteMessageRecievedEvent += _onMessage;
        }

        public override void Dispose()
        {
            PushController.OnRemoteMessageRecievedEvent -= _onMessage;
            if (_push)
            {
                Jobs.StopRemote(_push);
                _push.CancelLocalPushes();
            }
            FirebaseRemoteConfig.PublishedValuesFile = null;
            base.Dispose();
        }

        /// <summary>
        /// Writes the JSON into this test's own folder, points the remote config double at it, and
        /// returns the path.
        /// </summary>
        string Publish(string json)
        {
            string path = Path.Combine(DataPath, "published.json");
            File.WriteAllText(path, json);
            return FirebaseRemoteConfig.PublishedValuesFile = path;
        }

        [Fact]
        public void ASuccessfulFetchActivatesSavesAndAnswersTheFetchedValues()
        {
            Publish("{\"greeting\": \"hello\", \"level\": 3}");
            int? savedOn = null;
            // The save log line records the thread it ran on. Matching the test's thread shows
            // that fetch, activation and save all complete inside StartRemoteConfig.
            Application.LogCallback onLog = (message, stack, type) => { if (message.StartsWith("[RemoteConfig] -> Save")) savedOn = Environment.CurrentManagedThreadId; };
            Application.logMessageReceived += onLog;
            Jobs.StartRemoteConfig();
            Application.logMessageReceived -= onLog;
            Assert.Equal(Environment.CurrentManagedThreadId, savedOn);
            Assert.Equal(LastFetchStatus.Success, FirebaseRemoteConfig.Info.LastFetchStatus);
            Assert.Equal("hello", FirebaseRemoteConfigController.GetString("greeting"));
            // Numbers come back as strings: level 3 reads "3".
            Assert.Equal("3", FirebaseRemoteConfigController.GetString("level"));
            Assert.True(FirebaseRemoteConfigController.IsInited);
            // The saved XML sits at persistentDataPath joined with SAVE_PATH by plain
            // concatenation, inside the folder GameTest gave this test.
            var saved = GALMEZA.Patterns.Base.XmlSerial.ReadXml<PairArray>(Application.persistentDataPath + FirebaseRemoteConfigController.SAVE_PATH);
            Assert.Contains(saved.pairs, p => p.key == "greeting" && p.value == "hello");
        }

        [Fact]
        public void AFailedFetchAfterASavedOneAnswersFromTheSavedValues()
        {
            Publish("{\"greeting\": \"hello\"}");
            var first = Jobs.StartRemoteConfig();
            // The first controller is destroyed and Firebase is reset, so the second run starts
            // with only the file the first one saved. The missing published file then makes its
            // fetch fail.
            UnityEngine.Object.DestroyImmediate(first.gameObject);
            FirebaseRemoteConfig.ResetForNewRun();
            FirebaseRemoteConfig.PublishedValuesFile = Path.Combine(DataPath, "missing.json");

            Jobs.StartRemoteConfig();
            Assert.Equal(LastFetchStatus.Failure, FirebaseRemoteConfig.Info.LastFetchStatus);
            // The controller answers from the saved values, while Firebase itself holds only a
            // default for the key.
            Assert.Equal("hello", FirebaseRemoteConfigController.GetString("greeting"));
            Assert.Equal(ValueSource.DefaultValue, FirebaseRemoteConfig.GetValue("greeting", null).Source);
        }

        [Fact]
        public void ADeliveredMessageReachesTheEventAndErrorsAndDisposeStopIt()
        {
            _push = Jobs.StartPushController();
            var message = Jobs.Message("m1", "Hi", "Gift inside", new Dictionary<string, string> { ["gift"] = "coins" });
            FirebaseMessaging.Deliver(message);
            var got = Assert.Single(_received);
            Assert.Equal(("m1", "Hi", "Gift inside"), (got.MessageID, got.Title, got.Message));
            // The data dictionary is copied: the contents are equal but the instance is different.
            Assert.Equal(message.Data, got.recievedData);
            Assert.NotSame(message.Data, got.recievedData);

            // A message carrying an error is dropped, and after StopRemote nothing more arrives.
            message.Error = "InvalidRegistration";
            FirebaseMessaging.Deliver(message);
            Assert.Single(_received);

            Jobs.StopRemote(_push);
            FirebaseMessaging.Deliver(Jobs.Message("m2", "Hi", "again", new Dictionary<string, string>()));
            Assert.Single(_received);
        }

        [Fact]
        public void ADataOnlyMessageKeepsEmptyTitleAndBody()
        {
            _push = Jobs.StartPushController();
            FirebaseMessaging.Deliver(Jobs.Message("m1", "", "", new Dictionary<string, string> { ["k"] = "v" }));
            var got = Assert.Single(_received);
            Assert.Equal(("", ""), (got.Title, got.Message));
            Assert.Equal("v", got.recievedData["k"]);
        }

        /// <summary>
        /// Fire dates are computed from the clock at scheduling time, so two seconds either way are
        /// allowed.
        /// </summary>
        static void AssertFires(DateTime expected, LocalNotificationTemplate n) =>
            Assert.InRange((n.FireDate - expected).TotalSeconds, -2, 2);

        [Fact]
        public void LocalPushesLeaveTheQuietHoursAndCancelTogether()
        {
            _push = Jobs.StartPushController();
            // 15:00 keeps its time, while 23:30 moves to 10:00 the next day. Ids count up from 1
            // in order of creation.
            _push.CreatePush("t", "m", DateTime.Today.AddHours(15));
            _push.CreatePush("t", "m", DateTime.Today.AddHours(23.5));
            var scheduled = AndroidNotificationManager.Instance.Scheduled;
            Assert.Equal(new[] { 1, 2 }, scheduled.Select(n => n.Id));
            AssertFires(DateTime.Today.AddHours(15), scheduled[0]);
            AssertFires(DateTime.Today.AddDays(1).AddHours(10), scheduled[1]);

            // CancelLocalPushes removes both scheduled pushes at once.
            _push.CancelLocalPushes();
            Assert.Empty(AndroidNotificationManager.Instance.Scheduled);
        }

        [Fact]
        public void ASecondControllerTakesOverReadyToSchedule()
        {
            var first = Jobs.StartPushController();
            _push = Jobs.StartPushController();
            // Stopping the first controller does not stop the second one from scheduling.
            Jobs.StopRemote(first);
            _push.CreatePush("t", "m", DateTime.Today.AddHours(15));
            Assert.Single(AndroidNotificationManager.Instance.Scheduled);
        }

        [Fact]
        public void AFireTimeBefore10MovesTo10()
        {
            _push = Jobs.StartPushController();
            // 08:00 is moved to 10:00 the same day.
            _push.CreatePush("t", "m", DateTime.Today.AddHours(8));
            AssertFires(DateTime.Today.AddHours(10), AndroidNotificationManager.Instance.Scheduled.Single());
        }
    }
}
