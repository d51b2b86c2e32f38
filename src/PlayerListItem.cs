/*
 * One player row in the room list. It shows the nickname and destroys itself when that player
 * leaves or the local client leaves the room.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using TMPro;

public class PlayerListItem : MonoBehaviourPunCallbacks
{
    public TMP_Text text;

    Player player;

    public void Setup(Player player)
    {
        this.player = player;
        text.text = player.NickName;
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        if (player == otherPlayer)
            Destroy(gameObject);
    }

    public override void OnLeftRoom()
    {
        Destroy(gameObject);
    }
}
