// Stand-in for the Photon game server: rooms by name with their players, custom properties and buffered RPCs,
// for the clients of one run. It speaks to the clients only in .NET's own types: each message is an object[]
// that starts with its kind, and what is sent during one tick reaches its receiver in the next.
using System.Collections.Generic;
using System.Linq;

namespace Stubs.Server
{
    public class PhotonServer
    {
        class Client
        {
            public readonly Queue<(int tick, object[] message)> Inbox = new();
            public string NickName;
            public Dictionary<object, object> Properties;
            public Room Room;
            public int ActorNumber;
        }

        class Room
        {
            public string Name;
            public bool IsOpen, IsVisible;
            public int MaxPlayers, LastActorNumber;
            public readonly List<Client> Players = new();
            public readonly List<object[]> Buffered = new();
            public Client Master => Players.FirstOrDefault();
        }

        readonly List<Client> clients = new();
        readonly List<Room> rooms = new();

        public int Tick { get; private set; }

        public void NextTick() => Tick++;

        public int Connect()
        {
            clients.Add(new Client());
            Post(clients[^1], 0, "connected");
            return clients.Count - 1;
        }

        // The messages sent to this client before the current tick, in the order they were sent.
        public List<object[]> Receive(int client)
        {
            var inbox = clients[client].Inbox;
            var messages = new List<object[]>();
            while (inbox.Count > 0 && inbox.Peek().tick < Tick) messages.Add(inbox.Dequeue().message);
            return messages;
        }

        public bool JoinRandomRoom(int client, string nickName, Dictionary<object, object> properties)
        {
            var room = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && r.Players.Count < r.MaxPlayers);
            if (room == null) Post(clients[client], 0, "joinRandomFailed");
            else Join(clients[client], nickName, properties, room);
            return true;
        }

        public bool CreateRoom(int client, string nickName, Dictionary<object, object> properties, string name, bool isOpen, bool isVisible, int maxPlayers)
        {
            if (rooms.Any(r => r.Name == name))
            {
                Post(clients[client], 0, "createRoomFailed");
                return true;
            }
            var room = new Room { Name = name, IsOpen = isOpen, IsVisible = isVisible, MaxPlayers = maxPlayers };
            rooms.Add(room);
            Join(clients[client], nickName, properties, room);
            return true;
        }

        void Join(Client client, string nickName, Dictionary<object, object> properties, Room room)
        {
            client.NickName = nickName;
            client.Properties = properties;
            client.Room = room;
            client.ActorNumber = ++room.LastActorNumber;
            room.Players.Add(client);
            Post(client, 0, "joined", room.Name, client.ActorNumber, room.Players.Select(Describe).ToArray(), room.Master.ActorNumber);
            foreach (var other in room.Players.Where(p => p != client)) Post(other, 0, "entered", Describe(client));
            foreach (var rpc in room.Buffered) Post(client, 0, rpc);
        }

        static object[] Describe(Client player) =>
            new object[] { player.ActorNumber, player.NickName, new Dictionary<object, object>(player.Properties) };

        // The room's next player takes over as master when the master leaves; an empty room is removed.
        public void LeaveRoom(int client)
        {
            var leaving = clients[client];
            var room = leaving.Room;
            room.Players.Remove(leaving);
            leaving.Room = null;
            if (room.Players.Count == 0) rooms.Remove(room);
            foreach (var other in room.Players) Post(other, 0, "left", leaving.ActorNumber, room.Master.ActorNumber);
            Post(leaving, 0, "leftRoom");
            Post(leaving, 1, "connected");
        }

        // A closed room is not found by JoinRandomRoom.
        public void SetRoomOpen(int client, bool isOpen) => clients[client].Room.IsOpen = isOpen;

        public void SetProperties(int client, Dictionary<object, object> properties)
        {
            var player = clients[client];
            foreach (var property in properties) player.Properties[property.Key] = property.Value;
            foreach (var other in player.Room.Players.Where(p => p != player))
            {
                Post(other, 0, "properties", player.ActorNumber, new Dictionary<object, object>(properties));
            }
        }

        // Sends a message to one player of the sender's room, or with actor number 0 to all the others;
        // a buffered one is also kept for players who join later.
        public void Send(int client, int toActorNumber, bool buffered, object[] message)
        {
            var sender = clients[client];
            foreach (var player in sender.Room.Players.Where(p => p != sender && (toActorNumber == 0 || p.ActorNumber == toActorNumber)))
            {
                Post(player, 0, message);
            }
            if (buffered) sender.Room.Buffered.Add(message);
        }

        void Post(Client client, int delay, params object[] message) => client.Inbox.Enqueue((Tick + delay, message));
    }
}
