// Plain stand-in for the rest of the Martian game (a tank on the network, beside its PhotonView): not the game's code.
using UnityEngine;

namespace Martian
{
    public class mgNetPlayer : MonoBehaviour
    {
    }
}
