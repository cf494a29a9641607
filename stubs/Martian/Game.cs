// Plain stand-in for the rest of the Martian game (the round): not the game's code,
// only the members the QA layer reflects on and the game stand-in uses.
using System.Collections.Generic;
using UnityEngine;

namespace Martian
{
    public class Game : MonoBehaviour
    {
        public static Game s;

        public List<Player> otherPlayers = new List<Player>();
        public bool roundEnded;

        // The local player, not in otherPlayers.
        private Player _client;

        public Player client
        {
            get => _client;
            set => _client = value;
        }

        private void Awake()
        {
            s = this;
        }
    }
}
