/*
 * Loads the scene named LoadingScene when the assigned Play button is clicked; Start attaches the
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayManager : MonoBehaviour
{
    public Button PlayButton;

    private void Start()
    {
        PlayButton.onClick.AddListener(OnPlayButtonClicked);
    }

    public void OnPlayButtonClicked()
    {
        SceneManager.LoadScene("LoadingScene");
    }
}
