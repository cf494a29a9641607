// Plain stand-in for the rest of the Martian game (its in-round canvas): not the game's code.
using UnityEngine;

namespace Martian
{
    public class CanvasGame : MonoBehaviour
    {
        public static CanvasGame s;

        private void Awake()
        {
            s = this;
        }

        public void chooseTeam(string team)
        {
            Game.s.client.teamName = team;
        }
    }
}
