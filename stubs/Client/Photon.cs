// Stand-in for the Photon PUN 2 client (Photon.Pun, Photon.Realtime, ExitGames.Client.Photon): rooms, players,
// custom properties and RPCs through the shared PhotonServer stand-in of this run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using Stubs.Server;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
    }
}

namespace Photon.Realtime
{
    using ExitGames.Client.Photon;

    public class Player
    {
        internal int ActorNumber;

        public string NickName { get; set; } = "";
        public Hashtable CustomProperties { get; } = new();
        public bool IsLocal => this == Pun.PhotonNetwork.LocalPlayer;

        public void SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (var property in propertiesToSet) CustomProperties[property.Key] = property.Value;
            if (Pun.PhotonNetwork.InRoom) Pun.PhotonNetwork.Server.SetProperties(Pun.PhotonNetwork.Client, new(propertiesToSet));
        }
    }

    public class RoomOptions
    {
        public bool IsOpen = true;
        public bool IsVisible = true;
        public int MaxPlayers;
    }

    public class Room
    {
        internal readonly List<Player> Players = new();
        internal Player Master;

        public string Name { get; internal set; }
        public int PlayerCount => Players.Count;
        /// <summary>
        /// There is only a setter, which goes straight to the server, whereas PUN's Room.IsOpen can
        /// also be read.
        /// </summary>
        public bool IsOpen { set => Pun.PhotonNetwork.Server.SetRoomOpen(Pun.PhotonNetwork.Client, value); }
    }
}

namespace Photon.Pun
{
    /// <summary>
    /// Only five targets exist here; PUN's ViaServer targets are left out.
    /// </summary>
    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public struct PhotonMessageInfo
    {
        /// <summary>
        /// Only the sender is carried, whereas PUN's PhotonMessageInfo also gives the view and a
        /// server timestamp.
        /// </summary>
        public Player Sender;
    }

    public static class PhotonNetwork
    {
        enum State { Disconnected, Connecting, Ready, Busy }

        static State state;
        internal static int Client;

        // Stand-in's own: the game server of this run, set by the host before the first scene.
        public static PhotonServer Server;

        public static Player LocalPlayer { get; } = new();
        public static Room CurrentRoom { get; private set; }
        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static bool IsConnected => state != State.Disconnected;
        public static bool InRoom => CurrentRoom != null;
        public static bool IsMasterClient => InRoom && CurrentRoom.Master == LocalPlayer;
        public static Player[] PlayerList => CurrentRoom?.Players.ToArray() ?? new Player[0];
        public static Player[] PlayerListOthers => PlayerList.Where(p => p != LocalPlayer).ToArray();

        public static bool ConnectUsingSettings()
        {
            if (state != State.Disconnected) return false;
            state = State.Connecting;
            Client = Server.Connect();
            return true;
        }

        public static bool JoinRandomRoom() => Ready("JoinRandomRoom") && Server.JoinRandomRoom(Client, NickName, new(LocalPlayer.CustomProperties));

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            roomOptions ??= new RoomOptions();
            return Ready("CreateRoom") && Server.CreateRoom(Client, NickName, new(LocalPlayer.CustomProperties), roomName, roomOptions.IsOpen, roomOptions.IsVisible, roomOptions.MaxPlayers);
        }

        public static bool LeaveRoom()
        {
            if (!InRoom) return false;
            Server.LeaveRoom(Client);
            return true;
        }

        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

        static bool Ready(string operation)
        {
            if (state != State.Ready)
            {
                Debug.LogError($"{operation} failed. Client is not on Master Server or not yet ready to call operations.");
                return false;
            }
            state = State.Busy;
            return true;
        }

        internal static void Rpc(PhotonView view, string method, RpcTarget target, Player player, object[] parameters)
        {
            // As on the wire: an enum travels as its number, an array as a copy.
            object[] args = parameters.Select(p => p is Enum ? Convert.ToInt32(p) : p is Array array ? array.Clone() : p).ToArray();
            player ??= target == RpcTarget.MasterClient ? CurrentRoom?.Master : null;
            bool all = target is RpcTarget.All or RpcTarget.AllBuffered;
            if (InRoom && player != LocalPlayer)
            {
                Server.Send(Client, player?.ActorNumber ?? 0, target is RpcTarget.AllBuffered or RpcTarget.OthersBuffered,
                    new object[] { "rpc", LocalPlayer.ActorNumber, view.ViewID, method, args });
            }
            if (all || player == LocalPlayer) view.Invoke(method, args, LocalPlayer);
        }

        // Handles what the server has delivered to this player; the engine calls it at the end of each frame.
        internal static void Dispatch()
        {
            if (state == State.Disconnected) return;
            foreach (object[] message in Server.Receive(Client))
            {
                switch ((string)message[0])
                {
                    case "connected":
                        state = State.Ready;
                        Callbacks(c => c.OnConnectedToMaster());
                        break;
                    case "joinRandomFailed":
                        state = State.Ready;
                        Callbacks(c => c.OnJoinRandomFailed(32760, "No match found"));
                        break;
                    case "createRoomFailed":
                        state = State.Ready;
                        // The failure is only logged; PUN would also call OnCreateRoomFailed on
                        // the callback targets, which this stub's callback class does not define.
                        Debug.LogError("CreateRoom failed: a room with that name exists already.");
                        break;
                    case "joined":
                        CurrentRoom = new Room { Name = (string)message[1] };
                        LocalPlayer.ActorNumber = (int)message[2];
                        foreach (object[] player in (object[])message[3]) Add(player);
                        CurrentRoom.Master = Find((int)message[4]);
                        Callbacks(c => c.OnJoinedRoom());
                        break;
                    case "entered":
                        var newPlayer = Add((object[])message[1]);
                        Callbacks(c => c.OnPlayerEnteredRoom(newPlayer));
                        break;
                    case "left":
                        // No callback is made here, unlike PUN, which calls OnPlayerLeftRoom, and
                        // OnMasterClientSwitched when the master changes.
                        CurrentRoom.Players.Remove(Find((int)message[1]));
                        CurrentRoom.Master = Find((int)message[2]);
                        break;
                    case "leftRoom":
                        CurrentRoom = null;
                        Callbacks(c => c.OnLeftRoom());
                        break;
                    case "properties":
                        foreach (var property in (Dictionary<object, object>)message[2]) Find((int)message[1]).CustomProperties[property.Key] = property.Value;
                        break;
                    case "rpc":
                        var view = Engine.Components<PhotonView>().FirstOrDefault(v => v.ViewID == (int)message[2]);
                        if (view == null) Debug.LogWarning($"Received RPC \"{message[3]}\" for viewID {message[2]} but this PhotonView does not exist!");
                        else view.Invoke((string)message[3], (object[])message[4], Find((int)message[1]));
                        break;
                }
            }
        }

        static Player Find(int actorNumber) => CurrentRoom.Players.FirstOrDefault(p => p.ActorNumber == actorNumber);

        static Player Add(object[] data)
        {
            var player = (int)data[0] == LocalPlayer.ActorNumber ? LocalPlayer : new Player { ActorNumber = (int)data[0], NickName = (string)data[1] };
            foreach (var property in (Dictionary<object, object>)data[2]) player.CustomProperties[property.Key] = property.Value;
            CurrentRoom.Players.Add(player);
            return player;
        }

        static void Callbacks(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var target in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>().Where(c => c.enabled))
            {
                Engine.Run(() => callback(target));
            }
        }
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;

        // Scene objects' views are controlled by the master client.
        public Player Owner => PhotonNetwork.CurrentRoom?.Master;
        public bool IsMine => Owner != null && Owner == PhotonNetwork.LocalPlayer;

        public void RPC(string methodName, RpcTarget target, params object[] parameters) =>
            PhotonNetwork.Rpc(this, methodName, target, null, parameters);

        public void RPC(string methodName, Player targetPlayer, params object[] parameters) =>
            PhotonNetwork.Rpc(this, methodName, RpcTarget.Others, targetPlayer, parameters);

        // Calls each [PunRPC] method of that name and parameter count on this view's GameObject, converting each
        // argument to the parameter's type; a trailing PhotonMessageInfo parameter gets the sender.
        internal void Invoke(string method, object[] args, Player sender)
        {
            bool found = false;
            foreach (var component in gameObject.components.ToList())
            {
                foreach (var info in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var parameters = info.GetParameters();
                    bool withInfo = parameters.Length > 0 && parameters[^1].ParameterType == typeof(PhotonMessageInfo);
                    if (info.Name != method || !info.IsDefined(typeof(PunRPC)) || parameters.Length - (withInfo ? 1 : 0) != args.Length) continue;
                    var values = args.Select((a, i) => ConvertTo(a, parameters[i].ParameterType)).ToList();
                    if (withInfo) values.Add(new PhotonMessageInfo { Sender = sender });
                    found = true;
                    Engine.Run(() => info.Invoke(component, values.ToArray()));
                }
            }
            if (!found) Debug.LogError($"PhotonView with ID {ViewID} has no RPC method named \"{method}\" that takes {args.Length} argument(s).");
        }

        static object ConvertTo(object value, Type type) =>
            type.IsEnum ? Enum.ToObject(type, value) : value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnJoinRandomFailed(short returnCode, string message)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public virtual void OnLeftRoom()
        {
        }
    }
}
