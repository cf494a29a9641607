/*
 * Checks that the start-up methods run by Program.StartEngine hand a registry to CheatHost and
 * register the event assets by name. It also checks that GameEventRaiser raises only the events
 * assigned to its fields.
 */
using System.Collections.Generic;
using System.Reflection;
using Martian.Example;
using Martian.QA;
using Synua.Core.QA;
using Synua.Runtime.Events;
using UnityEngine;
using Xunit;

namespace Martian.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartUpHandsTheRegistryToSynuaAndRegistersEveryEventAssetByName()
        {
            Program.StartEngine();

            var cheats = CheatHost.Current.KnownCheats();
            Assert.Equal(26, cheats.Count);
            Assert.Contains("killClient", cheats);
            Assert.Contains("getSceneTankCount", cheats);
            // Every non-public instance field of GameEventRaiser must be a broker key whose asset
            // carries that same name, which is how BuildScene matches assets to fields.
            Assert.Equal(11, EventBroker.Events.Count);
            foreach (var field in typeof(GameEventRaiser).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                Assert.Equal(field.Name, EventBroker.Events[field.Name].name);
        }

        [Fact]
        public void RaiserRaisesItsAssignedEventAndNothingForAnEmptyField()
        {
            Program.StartEngine();
            var raiser = new GameObject("GameEventRaiser").AddComponent<GameEventRaiser>();
            // Only onRoundEnded is assigned, and onRoundStarted stays null, so RaiseRoundStarted
            // raises nothing.
            typeof(GameEventRaiser).GetField("onRoundEnded", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(raiser, EventBroker.Events["onRoundEnded"]);
            var heard = new List<string>();
            EventBroker.Events["onRoundEnded"].Raised += () => heard.Add("onRoundEnded");
            EventBroker.Events["onRoundStarted"].Raised += () => heard.Add("onRoundStarted");

            raiser.RaiseRoundEnded();
            raiser.RaiseRoundStarted();

            Assert.Equal(new[] { "onRoundEnded" }, heard);
        }
    }
}
