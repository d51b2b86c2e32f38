/*
 * Lobby list entry that shows a room's name and asks the Launcher singleton to join that room when
 * clicked.
 */
using Photon.Realtime;
using UnityEngine;
using TMPro;

public class RoomListItem : MonoBehaviour
{
    public TMP_Text text;
    public RoomInfo info;
    
    public void Setup(RoomInfo info)
    {
        this.info = info;
        text.text = info.Name;
    }

    public void OnClick()
    {
        Launcher.Instance.JoinRoom(info);
    }
}
