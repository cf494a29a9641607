// Plain stand-in for the rest of the Martian game (its main menu): not the game's code.
using Martian.QA;
using UnityEngine;

namespace Martian
{
    public class MainMenu : MonoBehaviour
    {
        public static MainMenu s;

        public int chosenMap;
        public int loadedMap = -1;
        public int roomMap = -1;

        private void Awake()
        {
            s = this;
        }

        public void loadChosenMap()
        {
            loadedMap = chosenMap;
        }

        public void createRoom(int mapIndex)
        {
            roomMap = mapIndex;
            if (GameEventRaiser.s != null)
                GameEventRaiser.s.RaiseJoinedRoom();
        }
    }
}
