// Plain stand-in for Photon (PUN): not Photon's code, only the members the QA layer and the game stand-in use.
using UnityEngine;

public enum PhotonTargets
{
    /// <summary>
    /// PUN defines more targets than All.
    /// </summary>
    All
}

public class PhotonPlayer
{
    public int ID;
}

public class PhotonView : MonoBehaviour
{
    public PhotonPlayer owner { get; set; }
}
