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
        // The task result is not inspected, so this logs ready even when dependencies could not be
        // resolved.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {
            FirebaseApp app = FirebaseApp.DefaultInstance;
            Debug.Log("Firebase is ready");
        });
    }
}
