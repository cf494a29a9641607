// Plain stand-in for the rest of the Martian game (its game manager): not the game's code.
using Martian.QA;
using UnityEngine;

namespace Martian
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager s;

        public bool inRoom = true;

        private void Awake()
        {
            s = this;
        }

        public void LeaveRoom(bool rejoin)
        {
            inRoom = false;
            if (GameEventRaiser.s != null)
                GameEventRaiser.s.RaiseLeftRoom();
        }
    }
}
