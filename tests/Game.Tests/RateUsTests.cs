/*
 * Drives the rate-us prompt through its cooldown and its answers. The first level load only starts
 * a cooldown of about six minutes. A load after the cooldown opens the window and logs one
 * analytics page, and Later starts the cooldown again. Yes or No stop the prompt even after the
 * scenes are rebuilt. The private cooldown field is read and rewound by reflection to skip the
 * wait.
 */
using System;
using System.Collections.Generic;
using GALMEZA.Game.UI.RateUs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class RateUsTests : GameTest
    {
        [Fact]
        public void FirstCooldownThenWindowAndLaterRestartsTheCooldown()
        {
            var manager = Jobs.BuildRateUs(null);
            Assert.False(Jobs.LoadLevelForRateUs());
            var cooldown = (DateTime)EngineHost.GetField(manager, "_cooldownTime");
            // The 5.9 to 6 minute window leaves room for the time that passes between the load and
            // this check.
            Assert.InRange((cooldown - TimeManager.CurrentDateTime).TotalMinutes, 5.9, 6);

            EngineHost.SetField(manager, "_cooldownTime", TimeManager.CurrentDateTime.AddSeconds(-1));
            var logs = new List<string>();
            // The handler is removed in finally because the log event is static and would
            // otherwise keep collecting messages in later tests.
            Application.LogCallback log = (text, trace, type) => logs.Add(text);
            Application.logMessageReceived += log;
            try { Assert.True(Jobs.LoadLevelForRateUs()); }
            finally { Application.logMessageReceived -= log; }
            Assert.Single(logs, l => l == "[Analytics] page RateUs: None");

            Jobs.PressRateUs("Later");
            Assert.Equal(RateUsState.Later, Jobs.StoredRateUsAnswer);
            Assert.False(SceneManager.GetSceneByName("RateUsWindow").isLoaded);
            Assert.False(Jobs.LoadLevelForRateUs());
            cooldown = (DateTime)EngineHost.GetField(manager, "_cooldownTime");
            Assert.InRange((cooldown - TimeManager.CurrentDateTime).TotalMinutes, 5.9, 6);
        }

        [Theory]
        [InlineData(RateUsState.Yes)]
        [InlineData(RateUsState.No)]
        public void YesAndNoStopThePromptForGood(RateUsState answer)
        {
            Jobs.BuildRateUs(TimeManager.CurrentDateTime.AddMinutes(-1));
            Assert.True(Jobs.LoadLevelForRateUs());
            Jobs.PressRateUs(answer.ToString());
            if (answer == RateUsState.Yes)
                Assert.Equal("https://play.google.com/store/apps/details?id=" + Application.identifier, Application.LastOpenedURL);

            EngineHost.UnloadScenes();
            // A cooldown that ended a minute ago would let the prompt show, so the false result
            // below comes from the stored answer.
            Jobs.BuildRateUs(TimeManager.CurrentDateTime.AddMinutes(-1));
            Assert.False(Jobs.LoadLevelForRateUs());
            Assert.Equal(answer, Jobs.StoredRateUsAnswer);
        }
    }
}
