/*
 * Runs once at startup: asks Firebase to check, and fix where possible, the dependencies it needs.
 * Then, on Unity's main thread, it gets the default app when they are available or logs the
 * failing status otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase;
using Firebase.Auth;
using Firebase.Extensions;
using Firebase.Database;
using Photon.Pun;
using Photon;
using Photon.Realtime;
using System.Runtime.ConstrainedExecution;

public class FirebaseInitializer : MonoBehaviour
{
    private void Start()
    {
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {
            if (task.Result == DependencyStatus.Available)
            {
                FirebaseApp app = FirebaseApp.DefaultInstance;
                Debug.Log("Firebase is ready");
            }
            else
            {
                Debug.LogError("Could not resolve all Firebase dependencies: " + task.Result);
            }
        });
    }
}
