/*
 * Keeps each player's three hearts in step over Photon and records the match result in Firebase. A
 * local hit lowers healthSelf, redraws this player's own hearts and sends the new value to the
 * other client, which shows it as the opponent's hearts. When health reaches zero, the loser's
 * client broadcasts EndGame and adds a loss. The other client, seeing the opponent at zero,
 * broadcasts EndGame as well and adds a win. EndGame picks which text to show from the sender of
 * each call.
 */
using Firebase.Auth;
using Firebase.Database;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HeartManager : MonoBehaviourPunCallbacks
{
    private int healthSelf = 3;
    private int healthOpponent = 3;
    public Image[] heartsSelf;
    public Image[] heartsOpponent;
    public Sprite fullHeart;
    public Sprite emptyHeart;
    public Button Test_dmg;
    public GameObject EndGamePanel;
    public Text ResultText;
    public Button LobbyButton;

    private FirebaseAuth auth;
    private DatabaseReference databaseReference;

    void Start()
    {
        auth = FirebaseAuth.DefaultInstance;
        databaseReference = FirebaseDatabase.DefaultInstance.RootReference;

        LobbyButton.onClick.AddListener(OnLobbyButtonClicked);
        Test_dmg.onClick.AddListener(OnTestDamageSelf);

        if (photonView.IsMine)
        {
            UpdateHeartsSelf();
            // Sends the starting value 3 so the other client draws this player's hearts as full;
            // because the call is buffered, it also reaches clients that join later.
            photonView.RPC("UpdateHeartsOpponent", RpcTarget.OthersBuffered, healthOpponent);
        }
    }

    [PunRPC]
    public void TakeDamageSelf()
    {
        // This guard keeps health from going below zero and stops the end-of-game calls from being
        // sent a second time.
        if (healthSelf > 0)
        {
            healthSelf--;
            UpdateHeartsSelf();
            // The other client receives this player's new health as its opponent health.
            photonView.RPC("UpdateHeartsOpponent", RpcTarget.OthersBuffered, healthSelf);

            if (healthSelf == 0)
            {
                photonView.RPC("EndGame", RpcTarget.AllBuffered, "You Lose!!!", "You Win!!!");
                UpdateLoseCountForPlayer(auth.CurrentUser.UserId);
            }
        }
    }

    private void UpdateHeartsSelf()
    {
        for (int i = 0; i < heartsSelf.Length; i++)
        {
            // Hearts at indexes below the health value are full: with health 1, index 0 is full
            // and indexes 1 and 2 are empty.
            heartsSelf[i].sprite = (i < healthSelf) ? fullHeart : emptyHeart;
        }
    }

    [PunRPC]
    private void UpdateHeartsOpponent(int opponentHealth)
    {
        healthOpponent = opponentHealth;
        for (int i = 0; i < heartsOpponent.Length; i++)
        {
            heartsOpponent[i].sprite = (i < healthOpponent) ? fullHeart : emptyHeart;
        }

        if (healthOpponent == 0)
        {
            // This runs on the winner's client after it receives the loser's zero, so the winner
            // records the win under its own user id.
            photonView.RPC("EndGame", RpcTarget.AllBuffered, "You Win!!!", "You Lose!!!");
            UpdateWinCountForPlayer(auth.CurrentUser.UserId);
        }
    }

    [PunRPC]
    private void EndGame(string resultForSelf, string resultForOpponent, PhotonMessageInfo info)
    {
        // Example: the loser sends ("You Lose!!!", "You Win!!!"). On the loser's client the sender
        // is local, so the first text shows; on the winner's client the second text shows. The
        // winner's own EndGame call produces the same texts, so both calls agree.
        ResultText.text = info.Sender.IsLocal ? resultForSelf : resultForOpponent;
        EndGamePanel.SetActive(true);
        // Stops the coroutines on the first CountDownTimer found in the scene.
        FindObjectOfType<CountDownTimer>().StopAllCoroutines();
    }

    public void OnLobbyButtonClicked()
    {
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("LobbyScene");
    }

    // 勝敗記録を更新するメソッド

    private void UpdateWinCountForPlayer(string userId)
    {
        databaseReference.Child("users").Child(userId).Child("Win").RunTransaction(mutableData =>
        {
            // A missing node counts as zero; otherwise the stored value is parsed as an int and
            // increased by one inside the transaction.
            int currentWins = mutableData.Value == null ? 0 : int.Parse(mutableData.Value.ToString());
            mutableData.Value = currentWins + 1;
            return TransactionResult.Success(mutableData);
        });
    }

    private void UpdateLoseCountForPlayer(string userId)
    {
        databaseReference.Child("users").Child(userId).Child("Lose").RunTransaction(mutableData =>
        {
            // Uses the same counting rule as the win counter, applied to the Lose node.
            int currentLoses = mutableData.Value == null ? 0 : int.Parse(mutableData.Value.ToString());
            mutableData.Value = currentLoses + 1;
            return TransactionResult.Success(mutableData);
        });
    }

    // ローカルでダメージをチェックするためのテストメソッド
    public void OnTestDamageSelf()
    {
        // Runs the RPC body directly on this client, so a test hit takes the same path as a real
        // one.
        TakeDamageSelf();
    }
}
