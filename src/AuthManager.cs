/*
 * Signs a user up or in with Firebase email and password authentication. On success it stores the
 * user's ID and display name in PlayerPrefs and loads LobbyScene. The auth instance is fetched in
 * Start, so Register and Login rely on Start having run first. Both read the two input fields and
 * report the outcome in feedbackText.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase.Auth;
using Firebase.Extensions;

public class AuthManager : MonoBehaviour
{
public InputField emailInputField;
public InputField passwordInputField;
public Text feedbackText;
private FirebaseAuth auth;

void Start()
{
       // 獲取Firebase身份驗證的默認實例
        auth= FirebaseAuth.DefaultInstance;
}

    public void Register()
    {
        // 獲取用戶輸入的電子郵件和密碼
        string email=emailInputField.text;
        string password=passwordInputField.text;

        // 創建新用戶
        auth.CreateUserWithEmailAndPasswordAsync(email,password).ContinueWithOnMainThread(task=>
        {
            // Runs via ContinueWithOnMainThread, so the UI text, PlayerPrefs and scene load here
            // happen on Unity's main thread. A cancelled task has no result, so it fails too.
            if(task.IsCompleted&&!task.IsFaulted&&!task.IsCanceled)
            {
                var user=task.Result.User;

                feedbackText.text="User registered successfully";
                PlayerPrefs.SetString("UserID",user.UserId);
                // A user with no display name stores an empty string, so the key still exists
                // after a successful register.
                PlayerPrefs.SetString("DisplayName",user.DisplayName??"");
                SceneManager.LoadScene("LobbyScene");
            }
            else
            {
                // A cancelled task carries no exception, so in that case only the prefix text
                // appears.
                feedbackText.text="Registration failed: "+task.Exception;
            }
        });
    }

    public void Login()
    {
        // 獲取用戶輸入的電子郵件和密碼
        string email=emailInputField.text;
        string password=passwordInputField.text;

        // 用戶登錄
        auth.SignInWithEmailAndPasswordAsync(email,password).ContinueWithOnMainThread(task=>
        {
            // Same success check and PlayerPrefs keys as Register, so later scenes find the same
            // values whichever path the user took.
            if(task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
            {
                var user=task.Result.User;

                feedbackText.text="User logged in successfully";
                PlayerPrefs.SetString("UserID",user.UserId);
                PlayerPrefs.SetString("DisplayName",user.DisplayName??"");
                SceneManager.LoadScene("LobbyScene");
            }
            else
            {
                feedbackText.text="Login failed: "+task.Exception;
            }
        });
    }
}
