/*
 * Deals two five-card hands of numbers from 6 to 64 on the master client and mirrors them to the
 * other client. The master builds the deck and draws ten distinct numbers whose total lies in a
 * fixed range. It shows its own hand face up and the other hand face down, then sends both number
 * lists through the SyncCards RPC. The receiver rebuilds the lists, shows its own hand face up,
 * and swaps sprites between each pair of player-1 and player-2 slot arrays, so that its own cards
 * sit where the master's sit.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public class NumberCardController : MonoBehaviourPun
{
    /// <summary>
    /// Indexed by card number minus 6, so index 0 is card 6, and the list needs at least 59 entries
    /// to reach card 64.
    /// </summary>
    public List<Sprite> cardSprites; // 牌的图片
    public Sprite cardBack; // 牌背面的图片
    public Image[] player1_Cards; // 玩家1的卡片槽
    public Image[] player2_Cards; // 玩家2的卡片槽
    public Image[] player1_NumberCard_Slot;
    public Image[] player2_NumberCard_Slot;
    public Image[] player_1_Poker_Card_Slot;
    public Image[] player_2_Poker_Card_Slot;

    private List<int> deck; // 牌堆
    public List<int> player1_CardNumbers { get; private set; } // 玩家1的牌数值
    public List<int> player2_CardNumbers { get; private set; } // 玩家2的牌数值

    private void Start()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            GenerateDeck();
            AssignCards();
            // PUN finds the RPC by its method name string, so renaming SyncCards breaks this call;
            // only the other clients receive it, because the master already holds both hands.
            photonView.RPC("SyncCards", RpcTarget.Others, player1_CardNumbers.ToArray(), player2_CardNumbers.ToArray());
            Debug.Log("Player 1 Cards: " + CardsToString(player1_CardNumbers));
            Debug.Log("Player 2 Cards: " + CardsToString(player2_CardNumbers));
            Debug.Log($"Total: {CalculateTotal(player1_CardNumbers) + CalculateTotal(player2_CardNumbers)}");
        }
    }

    [PunRPC]
    private void SyncCards(int[] player1Cards, int[] player2Cards)
    {
        player1_CardNumbers = new List<int>(player1Cards);
        player2_CardNumbers = new List<int>(player2Cards);
        
        // Swap player cards for the non-master client
        if (!PhotonNetwork.IsMasterClient)
        {
            // The receiver's own hand (player 2) goes face up into player2_Cards and the master's
            // hand goes face down into player1_Cards; the swap below then moves the face-up
            // sprites into player1_Cards.
            AssignSprites(player2_Cards, player2_CardNumbers);
            AssignSprites(player1_Cards, player1_CardNumbers, cardBack);
            SwapCardImages(player1_Cards, player2_Cards);
            SwapNumberCardSlots(player1_NumberCard_Slot, player2_NumberCard_Slot);
            SwapPokerCardSlots(player_1_Poker_Card_Slot, player_2_Poker_Card_Slot);
        }
        
    }

    private void GenerateDeck()
    {
        // Holds 59 numbers; AssignCards draws from a copy on each attempt, so this list is never
        // depleted.
        deck = new List<int>();
        for (int i = 6; i <= 64; i++) // 6~64
        {
            deck.Add(i);
        }
    }

    private void AssignCards()
    {
        var allCardNumbers = new List<int>();
        int totalValue = 0;
        // The total starts at 0, so the loop runs at least once and redraws until the sum is in
        // 106..364. The smallest possible ten-card sum is 6+7+...+15 = 105, so the lower bound
        // rejects only that one set; the largest is 55+...+64 = 595, so the upper bound rejects
        // many draws.
        while (totalValue <= 105 || totalValue > 364)
        {
            allCardNumbers.Clear();
            totalValue = 0;
            var tempDeck = new List<int>(deck);
            for (int i = 0; i < 10; i++)
            {
                int randomIndex = Random.Range(0, tempDeck.Count);
                allCardNumbers.Add(tempDeck[randomIndex]);
                totalValue += tempDeck[randomIndex];
                tempDeck.RemoveAt(randomIndex);
            }
        }

        player1_CardNumbers = allCardNumbers.GetRange(0, 5);
        player2_CardNumbers = allCardNumbers.GetRange(5, 5);

        AssignSprites(player1_Cards, player1_CardNumbers);
        AssignSprites(player2_Cards, player2_CardNumbers, cardBack);
    }

    private void AssignSprites(Image[] slots, List<int> cardNumbers, Sprite back = null)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            // When back is given, every slot shows it and cardNumbers is not read; otherwise
            // cardNumbers needs at least slots.Length entries, and number 20, for example, shows
            // cardSprites[14].
            slots[i].sprite = back ?? cardSprites[cardNumbers[i] - 6];
        }
    }

    private void ClearSlots(Image[] slots)
    {
        foreach (var slot in slots)
        {
            slot.sprite = null;
        }
    }

    private int CalculateTotal(List<int> cards)
    {
        return cards.Sum();
    }

    private string CardsToString(List<int> cards)
    {
        return string.Join(" ", cards);
    }

    private void SwapCardImages(Image[] player1Images, Image[] player2Images)
    {
        for (int i = 0; i < player1Images.Length; i++)
        {
            Sprite tempSprite = player1Images[i].sprite;
            player1Images[i].sprite = player2Images[i].sprite;
            player2Images[i].sprite = tempSprite;
        }
    }

    private void SwapNumberCardSlots(Image[] player1Slots, Image[] player2Slots)
    {
        for (int i = 0; i < player1Slots.Length; i++)
        {
            Sprite tempSprite = player1Slots[i].sprite;
            player1Slots[i].sprite = player2Slots[i].sprite;
            player2Slots[i].sprite = tempSprite;
        }
    }

    // 交换扑克牌槽的方法
    private void SwapPokerCardSlots(Image[] player1Slots, Image[] player2Slots)
    {
        for (int i = 0; i < player1Slots.Length; i++)
        {
            Sprite tempSprite = player1Slots[i].sprite;
            player1Slots[i].sprite = player2Slots[i].sprite;
            player2Slots[i].sprite = tempSprite;
        }
    }
}
