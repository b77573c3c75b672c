/*
 * Matches two players through Photon and moves them into the game scene. Start copies the lobby
 * name into NickName and connects if needed; the random-room join then happens either at once or
 * from OnConnectedToMaster. If no room is free, a new two-player room is created. Each client
 * checks the player count when it joins or when someone enters, and at two players the room is
 * closed and the game scene loads. Cancelling leaves the room, and OnLeftRoom returns to the
 * lobby.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;

public class LoadingManager : MonoBehaviourPunCallbacks
{
    public Text loadingText;
    public Text playerUsernameText;
    public Text opponentUsernameText;

    /// <summary>
    /// Room names are "Room" plus an int from 0 to 999, because the integer upper bound of
    /// Random.Range is exclusive.
    /// </summary>
    private const int ROOM_NAME_RANDOM_RANGE = 1000;
    private const string GAME_SCENE = "GameScene";
    private const string LOBBY_SCENE = "LobbyScene";

    private void Start()
    {
        PhotonNetwork.NickName = LobbyManager.PlayerUsername;
        ConnectToPhotonServer();
        // OnJoinedRoom and OnPlayerEnteredRoom call this again, so the labels catch up as players
        // arrive.
        DisplayPlayerUsernames();
    }

    private void ConnectToPhotonServer()
    {
        if (!PhotonNetwork.IsConnected)
        {
            StartCoroutine(ConnectToPhotonServerAsync());
        }
        else
        {
            JoinRandomRoom();
        }
    }

    private IEnumerator ConnectToPhotonServerAsync()
    {
        // Yielding the returned bool only waits one frame; the room join happens later in
        // OnConnectedToMaster.
        yield return PhotonNetwork.ConnectUsingSettings();
        Debug.Log("Connected to Photon Server.");
    }

    public void JoinRandomRoom()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log(PhotonNetwork.NickName + " connected to Photon Server.");
        JoinRandomRoom();
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Debug.Log(message);
        // When a random join fails, this client creates a new room, which it then joins.
        CreateAndJoinRoom();
    }

    private void CreateAndJoinRoom()
    {
        string roomName = "Room" + Random.Range(0, ROOM_NAME_RANDOM_RANGE);
        RoomOptions roomOptions = new RoomOptions
        {
            IsOpen = true,
            IsVisible = true,
            MaxPlayers = 2
        };
        // MaxPlayers of 2 matches the count that CheckPlayersInRoom waits for.
        PhotonNetwork.CreateRoom(roomName, roomOptions);
    }

    public override void OnJoinedRoom()
    {
        Debug.Log(PhotonNetwork.NickName + " joined " + PhotonNetwork.CurrentRoom.Name);
        DisplayPlayerUsernames();
        CheckPlayersInRoom();
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        Debug.Log(newPlayer.NickName + " joined " + PhotonNetwork.CurrentRoom.Name + " (" + PhotonNetwork.CurrentRoom.PlayerCount + " players)");
        DisplayPlayerUsernames();
        CheckPlayersInRoom();
    }

    private void DisplayPlayerUsernames()
    {
        loadingText.gameObject.SetActive(false);
        playerUsernameText.text = PhotonNetwork.LocalPlayer.NickName;

        Player opponentPlayer = PhotonNetwork.PlayerListOthers.FirstOrDefault();
        // With no other player, FirstOrDefault returns null and the label shows the waiting text.
        opponentUsernameText.text = opponentPlayer?.NickName ?? "Waiting for opponent...";
    }

    private void CheckPlayersInRoom()
    {
        if (PhotonNetwork.CurrentRoom.PlayerCount == 2)
        {
            // Closing the room keeps a third player from matching into it before the scene
            // changes.
            PhotonNetwork.CurrentRoom.IsOpen = false;
            PhotonNetwork.LoadLevel(GAME_SCENE);
        }
    }

    public void CancelMatchmaking()
    {
        Debug.Log("Cancelling matchmaking...");
        // Outside a room the lobby loads directly; inside a room, the scene change waits for
        // OnLeftRoom.
        if (PhotonNetwork.InRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        else
        {
            SceneManager.LoadScene(LOBBY_SCENE);
        }
    }

    public override void OnLeftRoom()
    {
        Debug.Log("Left room. Returning to LobbyScene...");
        SceneManager.LoadScene(LOBBY_SCENE);
    }
}
