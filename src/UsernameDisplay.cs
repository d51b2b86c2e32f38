/*
 * Shows the nickname of the owner of the assigned player PhotonView, once at start.
 */
using Photon.Pun;
using UnityEngine;
using TMPro;

public class UsernameDisplay : MonoBehaviour
{
    public PhotonView playerPv;
    
    public TMP_Text text;

    void Start()
    {
        text.text = playerPv.Owner.NickName;
    }
}
