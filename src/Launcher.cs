/*
 * Drives the lobby menus over Photon. Start connects and OnConnectedToMaster joins the lobby.
 * Later callbacks switch MenuManager screens and rebuild the room and player lists. The start
 * button is shown only to the master client, and StartGame loads build index 1 with scene sync on.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using TMPro;

public class Launcher : MonoBehaviourPunCallbacks
{
    public static Launcher Instance;

    [Space(10)]
    public TMP_Text loadingText;

    [Space(10)]
    public TMP_InputField roomNameInputField;
    [Space(10)]
    public TMP_Text errorText;
    [Space(10)]
    public TMP_Text roomNameText;

    public Transform roomListContent;
    public GameObject roomListItemPrefab;
    Dictionary<string, RoomInfo> cachedRoomList = new Dictionary<string, RoomInfo>();

    [Space(10)]
    public Transform playerListContent;
    public GameObject playerListItemPrefab;

    public GameObject startGameButton;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        loadingText.text = "Connexion au master...";
        PhotonNetwork.ConnectUsingSettings();
    }

    public override void OnConnectedToMaster()
    {
        loadingText.text = "Connexion au lobby...";
        PhotonNetwork.JoinLobby();
        // With scene sync on, every client in the room follows a LoadLevel by the master client.
        PhotonNetwork.AutomaticallySyncScene = true;
    }   
    
    public override void OnJoinedLobby()
    {
        // Room list updates carry only changes, so the cache starts empty each time the lobby is
        // joined.
        cachedRoomList.Clear();
        MenuManager.Instance.OpenMenu("Title");
    }

    public void CreateRoom()
    {
        // An empty room name does nothing, and the current menu stays open.
        if (string.IsNullOrEmpty(roomNameInputField.text))
        {
            return;
        }

        loadingText.text = "Création de la partie...";
        PhotonNetwork.CreateRoom(roomNameInputField.text);
        MenuManager.Instance.OpenMenu("Loading");
    }

    public override void OnJoinedRoom()
    {
        roomNameText.text = PhotonNetwork.CurrentRoom.Name;
        MenuManager.Instance.OpenMenu("Room");

        Player[] players = PhotonNetwork.PlayerList;

        // Destroy is deferred to the end of the frame, so removing children inside this loop does
        // not disturb the iteration.
        foreach (Transform child in playerListContent)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < players.Length; i++)
        {
            GameObject playerListItem = Instantiate(playerListItemPrefab, playerListContent);
            playerListItem.GetComponent<PlayerListItem>().Setup(players[i]);
        }

        startGameButton.SetActive(PhotonNetwork.IsMasterClient);
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        startGameButton.SetActive(PhotonNetwork.IsMasterClient);
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        errorText.text = "Création de la partie échouée :\n" + message;
        MenuManager.Instance.OpenMenu("Error");
    }

    public void StartGame()
    {
        // Loads build index 1, and scene sync brings the other clients along.
        PhotonNetwork.LoadLevel(1);
    }

    public void LeaveRoom()
    {
        loadingText.text = "Déconnexion à la partie...";
        PhotonNetwork.LeaveRoom();
        MenuManager.Instance.OpenMenu("Loading");
    }

    public void JoinRoom(RoomInfo info)
    {
        loadingText.text = "Connexion à la partie...";
        PhotonNetwork.JoinRoom(info.Name);
        MenuManager.Instance.OpenMenu("Loading");
    }

    public override void OnLeftRoom()
    {
        MenuManager.Instance.OpenMenu("Title");
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        foreach (Transform child in roomListContent)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < roomList.Count; i++)
        {
            // Rooms flagged RemovedFromList are dropped, and any other entry adds or replaces the
            // cached room of that name.
            if (roomList[i].RemovedFromList)
                cachedRoomList.Remove(roomList[i].Name);
            else
                cachedRoomList[roomList[i].Name] = roomList[i];
        }

        // The list is redrawn from the whole cache, not just from this update, so unchanged rooms
        // keep their entries.
        foreach (RoomInfo info in cachedRoomList.Values)
        {
            GameObject roomListItem = Instantiate(roomListItemPrefab, roomListContent);
            roomListItem.GetComponent<RoomListItem>().Setup(info);
        }
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        // Adds one entry for each arrival; PlayerListItem destroys its own entry when that player
        // leaves.
        GameObject playerListItem = Instantiate(playerListItemPrefab, playerListContent);
        playerListItem.GetComponent<PlayerListItem>().Setup(newPlayer);
    }
}
