// Small working replacement of Synua.Core's GameEvent asset, written from its callers in this project:
// Raise calls whatever listens to it.
using System;
using UnityEngine;

namespace Synua.Core.SOA
{
    public class GameEvent : ScriptableObject
    {
        public event Action Raised;

        public void Raise()
        {
            Raised?.Invoke();
        }
    }
}
