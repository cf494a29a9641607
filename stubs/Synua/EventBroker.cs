// Small working replacement of Synua's EventBroker, written from its callers in this project:
// the game registers its GameEvents by name, and a QA driver looks them up to listen.
using System;
using System.Collections.Generic;
using Synua.Core.SOA;

namespace Synua.Runtime.Events
{
    public static class EventBroker
    {
        private static readonly Dictionary<string, GameEvent> events =
            new Dictionary<string, GameEvent>(StringComparer.Ordinal);

        public static IReadOnlyDictionary<string, GameEvent> Events => events;

        public static void Register(string name, GameEvent ev)
        {
            events[name] = ev;
        }
    }
}
