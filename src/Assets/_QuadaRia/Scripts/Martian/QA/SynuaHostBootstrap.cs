using System.Collections.Generic;
using Synua.Core.SOA;
using Synua.Core.QA;
using Synua.Runtime.Events;
using UnityEngine;

namespace Martian.QA
{
    // Wires Synua.Core's abstract hosts (EventBroker, CheatHost) to Martian's
    // concrete implementations (CheatRegistry, SOA-based GameEvent lookup).
    // Runs once after the assemblies are loaded, before the first scene loads.
    public static class SynuaHostBootstrap
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterAssembliesLoaded)]
        private static void RegisterHosts()
        {
            // Current is replaced on every run, so running start-up again installs a fresh
            // adapter.
            CheatHost.Current = new CheatRegistryAdapter();

            // Pre-populate EventBroker with every GameEvent asset under Resources/SynuaEvents,
            // keyed by asset name.
            foreach (GameEvent ev in Resources.LoadAll<GameEvent>("SynuaEvents"))
            {
                // The asset name is the key, so missing or nameless assets are left out.
                if (ev == null || string.IsNullOrEmpty(ev.name)) continue;
                EventBroker.Register(ev.name, ev);
            }
        }

        // Idempotent manual install path without running Unity's player-loop bootstrap.
        // Tests call this to set the host without depending on scene-loaded GameEvents.
        public static void RegisterForTests()
        {
            // A host that is already in place, from start-up or an earlier test, is kept.
            if (CheatHost.Current == null)
                CheatHost.Current = new CheatRegistryAdapter();
        }

        /// <summary>
        /// The adapter holds no state and forwards to the static CheatRegistry, so replacing
        /// Current loses no cheats.
        /// </summary>
        private sealed class CheatRegistryAdapter : ICheatRegistry
        {
            public object Invoke(string cheatId) => CheatRegistry.Invoke(cheatId);
            public IReadOnlyCollection<string> KnownCheats() => CheatRegistry.KnownCheats();
        }
    }
}
