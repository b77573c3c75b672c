/*
 * Gives every direct child of the poker deck grid an Image and a Button when the scene starts,
 * adding only those that are missing; it attaches no click handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class PokerDeckInitializer : MonoBehaviour
{
    public GridLayoutGroup pokerDeckContainer;

    void Start()
    {
        foreach (Transform child in pokerDeckContainer.transform)
        {
            if (child.GetComponent<Image>() == null)
            {
                child.gameObject.AddComponent<Image>();
            }

            if (child.GetComponent<Button>() == null)
            {
                child.gameObject.AddComponent<Button>();
            }
        }
    }
}
