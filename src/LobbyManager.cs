/*
 * Runs the lobby screen for the signed-in Firebase user, showing the name, the win and loss
 * record, and buttons to rename or sign out. The chosen name is kept in the static PlayerUsername,
 * which LoadingManager copies into the Photon nickname. A rename updates the Firebase profile
 * first and the users/{uid}/username node second, and only then changes the label and the static
 * field. The record reads users/{uid}/Win and Lose, the same nodes that HeartManager increments.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Auth;
using Firebase.Database;
using System.Threading.Tasks;

public class LobbyManager : MonoBehaviour
{
    public Text usernameText;
    public InputField changeUsernameInput;
    public Button confirmChangeButton;
    public Button changeUsernameButton;
    public Button logoutButton;

    /// <summary>
    /// It is static, so it outlives this scene and LoadingManager can read it; it stays unset when
    /// no user is signed in.
    /// </summary>
    public static string PlayerUsername; // ユーザー名を保持する変数

    public Text historyText; // 戦績を表示するテキスト

    private FirebaseAuth auth;
    private DatabaseReference databaseReference;

    void Start()
    {
        // FirebaseAuthおよびDatabaseReferenceを初期化
        auth = FirebaseAuth.DefaultInstance;
        // Both references must be set before InitializeUsernameDisplay and LoadPlayerHistory use
        // them just below.
        databaseReference = FirebaseDatabase.DefaultInstance.RootReference;

        // ユーザー名表示を初期化
        InitializeUsernameDisplay();

        // 戦績の読み込みを開始
        LoadPlayerHistory();

        // ボタンのリスナーを追加
        confirmChangeButton.onClick.AddListener(OnConfirmChangeButtonClicked);
        changeUsernameButton.onClick.AddListener(OnChangeUsernameButtonClicked);
        logoutButton.onClick.AddListener(OnLogoutButtonClicked);

        // 初めはユーザー名の変更UIを非アクティブ化
        changeUsernameInput.gameObject.SetActive(false);
    }

    private void InitializeUsernameDisplay()
    {
        FirebaseUser user = auth.CurrentUser;
        if (user != null)
        {
            string displayName = user.DisplayName;
            string userId = user.UserId; // Firebaseのユーザーのuidを取得

            // displayNameが設定されていない場合はuidを表示
            PlayerUsername = string.IsNullOrEmpty(displayName) ? userId : displayName;
            // When the display name is empty, the uid is shown and used as the player name
            // instead.
            usernameText.text = PlayerUsername;
        }
        else
        {
            usernameText.text = "User not logged in";
        }
    }

    private void OnChangeUsernameButtonClicked()
    {
        // The button toggles the input field, and opening it clears the previous text.
        if (changeUsernameInput.gameObject.activeSelf)
        {
            changeUsernameInput.gameObject.SetActive(false);
        }
        else
        {
            changeUsernameInput.text = string.Empty;
            changeUsernameInput.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Button listeners cannot await, so this is async void and no caller observes its completion.
    /// </summary>
    private async void OnConfirmChangeButtonClicked()
    {
        string newUsername = changeUsernameInput.text;

        // Only null or empty text is rejected; a name made of spaces passes.
        if (string.IsNullOrEmpty(newUsername))
        {
            Debug.LogError("Username cannot be empty.");
            return;
        }

        FirebaseUser user = auth.CurrentUser;

        if (user != null)
        {
            await UpdateDisplayName(user, newUsername);
            // The calls are awaited in order, so the database is written only after the profile
            // update finishes; if either call throws, the label and PlayerUsername keep the old
            // name.
            await UpdateUsernameInDatabase(user.UserId, newUsername);

            // The chained assignment sets PlayerUsername and then gives the label the same value.
            usernameText.text = PlayerUsername = newUsername;
            changeUsernameInput.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("No user is logged in.");
        }
    }

    private async Task UpdateDisplayName(FirebaseUser user, string displayName)
    {
        UserProfile profile = new UserProfile
        {
            DisplayName = displayName
        };

        await user.UpdateUserProfileAsync(profile);
        // Reloading refreshes the locally held user data after the profile change.
        await user.ReloadAsync(); // ユーザー情報を再読み込み
    }

    private async Task UpdateUsernameInDatabase(string userId, string username)
    {
        await databaseReference.Child("users").Child(userId).Child("username").SetValueAsync(username);
    }

    private void OnLogoutButtonClicked()
    {
        // Logout only goes ahead when someone is signed in; otherwise it just logs an error.
        if (auth.CurrentUser != null)
        {
            auth.SignOut();
            SceneManager.LoadScene("LoginScene");
        }
        else
        {
            Debug.LogError("No user is logged in.");
        }
    }

    private async void LoadPlayerHistory()
    {
        FirebaseUser user = auth.CurrentUser;
        if (user != null)
        {
            string userId = user.UserId;
            DatabaseReference winsRef = databaseReference.Child("users").Child(userId).Child("Win");
            DatabaseReference losesRef = databaseReference.Child("users").Child(userId).Child("Lose");
            DataSnapshot winSnapshot = await winsRef.GetValueAsync();
            // A missing node counts as zero wins; otherwise the stored value is parsed as an int,
            // matching how HeartManager writes it.
            int wins = winSnapshot.Exists ? int.Parse(winSnapshot.Value.ToString()) : 0;

            // The two reads run one after the other, so the text updates only after both finish.
            DataSnapshot loseSnapshot = await losesRef.GetValueAsync();
            int losses = loseSnapshot.Exists ? int.Parse(loseSnapshot.Value.ToString()) : 0;

            // UIに戦歴を表示
            historyText.text = $"Wins: {wins}\nLosses: {losses}";
        }
        else
        {
            // Shown when no user is signed in, in which case no database read is made.
            historyText.text = "Unable to load history.";
        }
    }
}
