/*
 * Checks whether the poker cards in the player's slots add up to the player's number card, and
 * takes a life through HeartManager when they differ. The poker total comes from parsing each card
 * sprite's name. The number card value comes from the sprite's position in the controller's sprite
 * list.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalculationScript : MonoBehaviour
{
    public NumberCardController numberCardController;
    public UIPanelController uiPanelController;
    public HeartManager playerHealthController;

    public bool CheckPlayerCardValues()
    {
        int playerTotal = CalculatePokerCardTotal();
        int playerNumberCard = GetNumberCardValue();

        Debug.Log($"Player 1 Number Card Value: {playerNumberCard}");
        Debug.Log($"Player 1 Poker Card Total Value: {playerTotal}");

        if (playerTotal != playerNumberCard)
        {
            playerHealthController.OnTestDamageSelf();
            Debug.Log("Player lost a life because the poker card total did not match the number card value.");
            // True means a life was taken. With no number card (0) and no poker cards (0) the two
            // match, so false is returned.
            return true;
        }
        return false;
    }

    private int CalculatePokerCardTotal()
    {
        int total = 0;
        foreach (Image slot in uiPanelController.playerPokerCardSlots)
        {
            // Empty slots and slots still showing the default card add nothing.
            if (slot.sprite != null && slot.sprite != uiPanelController.defaultCardSprite)
            {
                total += GetPokerCardValue(slot.sprite);
            }
        }
        return total;
    }

    private int CalculateNumberCardValueFromSprite(Sprite cardSprite)
    {
        // List index 0 is worth 6 and index 3 is worth 9; a sprite missing from the list gives -1
        // + 6 = 5.
        return numberCardController.cardSprites.IndexOf(cardSprite) + 6;
    }

    private int GetNumberCardValue()
    {
        foreach (Image slot in numberCardController.player1_NumberCard_Slot)
        {
            if (slot.sprite != null)
            {
                // Only the first filled slot counts; with no filled slot the value is 0.
                return CalculateNumberCardValueFromSprite(slot.sprite);
            }
        }
        return 0;
    }

    private int GetPokerCardValue(Sprite cardSprite)
    {
        // The name must split into exactly two parts on '_'. A second part of Q gives 12 and of 7
        // gives 7, while any other shape or an unparsable face gives 0.
        string[] splits = cardSprite.name.Split('_');
        if (splits.Length == 2)
        {
            string face = splits[1];
            switch (face)
            {
                case "A": return 1;
                case "J": return 11;
                case "Q": return 12;
                case "K": return 13;
                default:
                    if (int.TryParse(face, out int number))
                    {
                        return number;
                    }
                    break;
            }
        }
        return 0;
    }
}
