// Plain stand-in for the rest of the Martian game (its chat): not the game's code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Martian
{
    public class mgChat : MonoBehaviour
    {
        public static mgChat s;

        public List<string> messages = new List<string>();
        public InputField inputField;

        private void Awake()
        {
            s = this;
        }

        public void SendChat(PhotonTargets target)
        {
            messages.Add(inputField.text);
            inputField.text = "";
        }
    }
}
