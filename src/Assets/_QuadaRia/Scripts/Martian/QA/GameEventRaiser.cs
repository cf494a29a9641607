/*
 * Holds serialized GameEvent assets and gives each one a public Raise method; an event left
 * unassigned is skipped. Awake publishes the instance through the static s, so the last instance
 * to awake is the one reached through s.
 */
using UnityEngine;
using Synua.Core.SOA;

namespace Martian.QA
{
    /// <summary>
    /// Raises the shared SOA game events. Each method raises one event when it
    /// is assigned.
    /// </summary>
    public class GameEventRaiser : MonoBehaviour
    {
        public static GameEventRaiser s;

        [SerializeField] private GameEvent onLoggedIn;
        [SerializeField] private GameEvent onConnectedToMaster;
        [SerializeField] private GameEvent onDisconnected;
        [SerializeField] private GameEvent onJoinedRoom;
        [SerializeField] private GameEvent onLeftRoom;
        [SerializeField] private GameEvent onGarageReady;
        [SerializeField] private GameEvent onSpawned;
        [SerializeField] private GameEvent onRoundStarted;
        [SerializeField] private GameEvent onRoundEnded;
        [SerializeField] private GameEvent onResultsShown;
        [SerializeField] private GameEvent onFlagGrabbed;

        private void Awake()
        {
            s = this;
        }

        private void OnDestroy()
        {
            // Clears s only if it still points to this instance, so destroying an older instance
            // does not unset a newer one.
            if (s == this)
                s = null;
        }

        public void RaiseLoggedIn() => onLoggedIn?.Raise();
        public void RaiseConnectedToMaster() => onConnectedToMaster?.Raise();
        public void RaiseDisconnected() => onDisconnected?.Raise();
        public void RaiseJoinedRoom() => onJoinedRoom?.Raise();
        public void RaiseLeftRoom() => onLeftRoom?.Raise();
        public void RaiseGarageReady() => onGarageReady?.Raise();
        public void RaiseSpawned() => onSpawned?.Raise();
        public void RaiseRoundStarted() => onRoundStarted?.Raise();
        public void RaiseRoundEnded() => onRoundEnded?.Raise();
        public void RaiseResultsShown() => onResultsShown?.Raise();
        public void RaiseFlagGrabbed() => onFlagGrabbed?.Raise();
    }
}
