// Stand-in for Photon PUN 2 (Photon.Pun, Photon.Realtime): one local client with the game server in the
// same process. Not Photon. Rooms, the lobby's room list, the master client, networked objects and RPCs
// work here; callbacks reach the enabled MonoBehaviourPunCallbacks on a later frame. PhotonServer lets
// the host act as the other players.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName;
    }

    public class RoomInfo
    {
        public string Name;
        public bool RemovedFromList;
    }

    public class Room : RoomInfo
    {
        internal readonly List<Player> players = new List<Player>();
        internal Player master;
    }
}

namespace Photon.Pun
{
    public enum RpcTarget
    {
        All
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable() => PhotonNetwork.targets.Add(this);
        public virtual void OnDisable() => PhotonNetwork.targets.Remove(this);
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        public Player Owner;
        public object[] InstantiationData;

        public bool IsMine => Owner == PhotonNetwork.LocalPlayer;

        public static PhotonView Find(int viewID) => FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.ViewID == viewID);

        // The one client here is every client: the [PunRPC] methods of that name on this object run at once.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            // The target is ignored in this stub; in PUN, it picks which clients run the call.
            foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (Engine.Method(b.GetType(), methodName)?.IsDefined(typeof(PunRPC), true) == true)
                    Engine.Send(b, methodName, parameters);
        }
    }

    public static class PhotonNetwork
    {
        const short GameIdAlreadyExists = 32766;
        internal static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();
        static readonly Queue<Action<MonoBehaviourPunCallbacks>> callbacks = new Queue<Action<MonoBehaviourPunCallbacks>>();
        internal static readonly List<Room> rooms = new List<Room>();
        internal static Room room;
        static bool inLobby;
        static int lastViewID;

        internal static Player LocalPlayer { get; private set; } = new Player();
        public static bool AutomaticallySyncScene { get; set; }
        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static Room CurrentRoom => room;
        public static Player[] PlayerList => room == null ? new Player[0] : room.players.ToArray();
        public static bool IsMasterClient => room != null && room.master == LocalPlayer;

        internal static void Post(Action<MonoBehaviourPunCallbacks> callback) => callbacks.Enqueue(callback);

        internal static void Dispatch()
        {
            for (int n = callbacks.Count; n > 0; n--)
            {
                Action<MonoBehaviourPunCallbacks> callback = callbacks.Dequeue();
                foreach (MonoBehaviourPunCallbacks target in targets.ToArray())
                    callback(target);
            }
        }

        public static void ConnectUsingSettings() => Post(c => c.OnConnectedToMaster());

        public static void JoinLobby()
        {
            inLobby = true;
            Post(c => c.OnJoinedLobby());
            RoomListChanged(rooms.ToArray());
        }

        // The lobby gets every open room on joining, then only the rooms that change: a room just
        // opened, or one just closed, marked RemovedFromList.
        internal static void RoomListChanged(params RoomInfo[] changed)
        {
            if (!inLobby)
                return;
            List<RoomInfo> list = changed.ToList();
            Post(c => c.OnRoomListUpdate(list));
        }

        public static void CreateRoom(string roomName)
        {
            if (rooms.Any(r => r.Name == roomName))
            {
                Post(c => c.OnCreateRoomFailed(GameIdAlreadyExists, "A room named " + roomName + " already exists."));
                return;
            }
            inLobby = false;
            Join(Open(roomName, LocalPlayer));
        }

        internal static Room Open(string roomName, Player master)
        {
            var created = new Room { Name = roomName, master = master };
            created.players.Add(master);
            rooms.Add(created);
            RoomListChanged(created);
            return created;
        }

        public static void JoinRoom(string roomName)
        {
            Room found = rooms.FirstOrDefault(r => r.Name == roomName);
            // A missing room gets no callback here, whereas PUN reports it through
            // OnJoinRoomFailed.
            if (found == null)
                return;
            inLobby = false;
            found.players.Add(LocalPlayer);
            Join(found);
        }

        static void Join(Room joined)
        {
            room = joined;
            Post(c => c.OnJoinedRoom());
        }

        // Back to the master server, as a client does after leaving a room.
        public static void LeaveRoom()
        {
            Room left = room;
            room = null;
            Leave(left, LocalPlayer);
            Post(c => c.OnLeftRoom());
            Post(c => c.OnConnectedToMaster());
        }

        // An empty room closes; when the master leaves, the next player becomes master.
        internal static void Leave(Room from, Player player)
        {
            from.players.Remove(player);
            if (from.players.Count == 0)
            {
                rooms.Remove(from);
                RoomListChanged(new RoomInfo { Name = from.Name, RemovedFromList = true });
                return;
            }
            if (from == room)
                Post(c => c.OnPlayerLeftRoom(player));
            if (from.master != player)
                return;
            from.master = from.players[0];
            if (from == room)
                Post(c => c.OnMasterClientSwitched(from.master));
        }

        /// <summary>
        /// Only the local scene loads here, and AutomaticallySyncScene has no effect; in PUN, when
        /// it is set, the master's LoadLevel also moves the other clients.
        /// </summary>
        public static void LoadLevel(int levelNumber) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelNumber);

        /// <summary>
        /// The group argument is ignored here, while PUN uses it for interest groups.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null) =>
            Spawn(prefabName, position, rotation, data, LocalPlayer);

        // The copy wakes once its view has an id, an owner and the instantiation data.
        internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, Player owner)
        {
            GameObject spawned = Engine.Copy(Resources.Load<GameObject>(prefabName), null, position, rotation, false);
            PhotonView view = spawned.GetComponent<PhotonView>();
            view.ViewID = ++lastViewID;
            view.Owner = owner;
            view.InstantiationData = data;
            Engine.Wake(spawned);
            return spawned;
        }

        /// <summary>
        /// Destroys the object locally with no ownership check, while PUN removes it on every
        /// client.
        /// </summary>
        public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);

        internal static void Reset()
        {
            targets.Clear();
            callbacks.Clear();
            rooms.Clear();
            room = null;
            inLobby = false;
            lastViewID = 0;
            LocalPlayer = new Player();
            AutomaticallySyncScene = false;
            PhotonServer.others.Clear();
        }
    }

    // Host: the other players, as the server sees them.
    public static class PhotonServer
    {
        internal static readonly Dictionary<string, Player> others = new Dictionary<string, Player>();

        static Player Other(string nickName) =>
            others.TryGetValue(nickName, out Player p) ? p : others[nickName] = new Player { NickName = nickName };

        public static bool OpenRoom(string roomName, string nickName)
        {
            if (PhotonNetwork.rooms.Any(r => r.Name == roomName))
                return false;
            PhotonNetwork.Open(roomName, Other(nickName));
            return true;
        }

        // Into the local player's room.
        public static bool JoinRoom(string nickName)
        {
            Room room = PhotonNetwork.room;
            Player player = Other(nickName);
            if (room == null || room.players.Contains(player))
                return false;
            room.players.Add(player);
            PhotonNetwork.Post(c => c.OnPlayerEnteredRoom(player));
            return true;
        }

        public static bool LeaveRoom(string nickName)
        {
            Player player = Other(nickName);
            Room room = PhotonNetwork.rooms.FirstOrDefault(r => r.players.Contains(player));
            if (room != null)
                PhotonNetwork.Leave(room, player);
            return room != null;
        }

        // One of the other player's networked objects appears here.
        public static GameObject Spawn(string nickName, string prefabName, Vector3 position, object[] data) =>
            PhotonNetwork.Spawn(prefabName, position, Quaternion.identity, data, Other(nickName));
    }
}
