// Plain stand-in for the rest of the Martian game (its in-game cheat editor): not the game's code.
// Each cheat changes the one plain piece of state its name says.
using System;
using System.Collections.Generic;
using Martian.QA;
using UnityEngine;

namespace Martian
{
    public class GameEditor : MonoBehaviour
    {
        public static GameEditor s;

        public bool botsEnabled = true;
        public bool pretendSlowFPS;
        public bool botShooting = true;
        public bool consoleVisible;
        public List<string> consoleLines = new List<string>();

        private void Awake()
        {
            s = this;
        }

        public void KillClient() => Game.s.client.health = 0;
        public void ToggleClientKinematic() => Game.s.client.isKinematic = !Game.s.client.isKinematic;
        public void HurtClient() => Game.s.client.health -= 10;
        public void MakeClientInvincible() => Game.s.client.invincible = true;
        public void ToggleBots() => botsEnabled = !botsEnabled;
        public void TogglePretendSlowFPS() => pretendSlowFPS = !pretendSlowFPS;
        public void ToggleBotShooting() => botShooting = !botShooting;
        public void ToggleInfiniTurbo() => Game.s.client.infiniTurbo = !Game.s.client.infiniTurbo;
        public void MaxUpgrades() => Game.s.client.upgradeLevel = Player.maxUpgradeLevel;
        public void ToggleConsole() => consoleVisible = !consoleVisible;
        public void ClearConsole() => consoleLines.Clear();
        public void TeleportToEnemyBase() => Game.s.client.atEnemyBase = true;
        public void KillAllBots() => Game.s.otherPlayers.RemoveAll(p => p.isBot);

        public void ForceEndRound()
        {
            Game.s.roundEnded = true;
            if (GameEventRaiser.s != null)
                GameEventRaiser.s.RaiseRoundEnded();
        }

        public void GrabEnemyFlag()
        {
            Game.s.client.hasEnemyFlag = true;
            if (GameEventRaiser.s != null)
                GameEventRaiser.s.RaiseFlagGrabbed();
        }

        public object SpawnNetworkBotCheat()
        {
            var actorID = Game.s.client.actorID;
            foreach (var p in Game.s.otherPlayers)
                actorID = Math.Max(actorID, p.actorID);
            actorID++;
            Game.s.otherPlayers.Add(new Player { actorID = actorID, isBot = true, nickname = "Bot " + actorID });
            return new { ok = true, cheat = "spawnNetworkBot", actorID };
        }

        public object PingPeerCheat()
        {
            var peer = Game.s.otherPlayers.Find(p => !p.isBot);
            if (peer == null)
                return new { ok = false, cheat = "pingPeer", error = "no-peer" };
            return new { ok = true, cheat = "pingPeer", actorID = peer.actorID };
        }
    }
}
