/*
 * Runs the poker-card picking panel and shares whether the local player's five poker slots are
 * filled. The pick button opens a panel over a grid of card images, and clicks toggle up to five
 * selections. Confirm copies the selections into the player slots in click order, parses each
 * sprite name into a Card for HandValueCalculator, logs the result and publishes the
 * IsPokerCardSlotOccupied player property. Other clients' flags are read from that property, their
 * cards arrive by sprite name through ShowOpponentPokerCards, and ClearPokerSlot empties the slots
 * on every client.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;

public class UIPanelController : MonoBehaviourPun
{
    /// <summary>
    /// The first Awake keeps this; any later instance destroys its game object.
    /// </summary>
    public static UIPanelController Instance;
    public GameObject pickPokerPanel;  // 弹窗面板
    public Button closeButton;  // 关闭按钮
    public GridLayoutGroup pokerDeckContainer;  // 扑克牌桌面，包含所有扑克牌的Image对象
    public Image[] playerPokerCardSlots;  // 玩家的扑克牌槽位
    public Image[] opponentPokerCardSlots;  // 对手的扑克牌槽位
    public Button confirmPokerButton;  // 确认按钮
    public Button pickPokerButton;  // 抓牌按钮
    public Sprite defaultCardSprite;  // 默认的“空”牌图片
    public HeartManager heartManager;
    /// <summary>
    /// Entries keep click order, and that order decides which slot each card lands in on confirm.
    /// </summary>
    private List<Image> selectedPokerCards = new List<Image>();  // 存储选中的扑克牌
    /// <summary>
    /// Serves both as the selection cap and as the exact count that confirm requires.
    /// </summary>
    private const int maxSelectedCards = 5;  // 最大选择数量
    private bool isPokerCardSlotOccupied = false;
    public List<Sprite> cardSprites; // 扑克牌的Sprite列表
        
    public HandValueCalculator handValueCalculator;

    void Start()
    {
        // 确保这些变量已经被正确赋值
        if (pickPokerPanel == null || closeButton == null || pokerDeckContainer == null || playerPokerCardSlots == null|| opponentPokerCardSlots == null || confirmPokerButton == null || pickPokerButton == null || handValueCalculator == null)
        {
            // When any reference is missing, no listeners are bound, the panel keeps its authored
            // state, and neither the deck nor the slot property is initialised.
            Debug.LogError("一个或多个UI元素在Inspector中未被赋值。");
            return;
        }

        // 绑定关闭按钮的点击事件
        closeButton.onClick.AddListener(HidePickPokerPanel);
        
        // 绑定确认按钮的点击事件
        confirmPokerButton.onClick.AddListener(OnConfirmPokerButtonClick);

        // 绑定抓牌按钮的点击事件
        pickPokerButton.onClick.AddListener(OnPickPokerButtonClick);

        pickPokerPanel.SetActive(false);  // 初始时隐藏弹窗

        InitializePokerDeck();  // 初始化扑克牌桌面
        RemovePokerCardFromSlot();  // 属性会带入下一个房间，每局开始时重置
    }

    void Awake()
    {
        // 确保 UIPanelController 是单例
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void InitializePokerDeck()
    {
        // 动态初始化扑克牌桌面，添加Image组件和Button组件
        foreach (Transform child in pokerDeckContainer.transform)
        {
            Image cardImage = child.GetComponent<Image>();
            if (cardImage == null)
            {
                cardImage = child.gameObject.AddComponent<Image>();
            }

            Button cardButton = child.GetComponent<Button>();
            if (cardButton == null)
            {
                cardButton = child.gameObject.AddComponent<Button>();
            }

            // cardImage is declared inside the loop, so each lambda captures its own card; calling
            // this method again would add a second listener to every card.
            cardButton.onClick.AddListener(() => OnPokerCardClick(cardImage));
        }
    }

    private void OnPokerCardClick(Image cardImage)
    {
        if (selectedPokerCards.Contains(cardImage))
        {
            // 如果卡牌已被选中，取消选中状态
            selectedPokerCards.Remove(cardImage);
            cardImage.color = Color.white; // 恢复为默认颜色
        }
        else
        {
            // 如果卡牌未被选中，且已选择的卡牌少于 maxSelectedCards
            if (selectedPokerCards.Count < maxSelectedCards)
            {
                // For example, selecting A, B and C and then clicking B again leaves A, C; picking
                // D then gives A, C, D, which fill slots 0 to 2 in that order.
                selectedPokerCards.Add(cardImage);
                cardImage.color = Color.yellow; // 设置为黄色表示选中
            }
            else
            {
                Debug.Log($"最多只能选择{maxSelectedCards}张扑克牌。");
            }
        }
    }

    private void OnConfirmPokerButtonClick()
    {
        // Exactly five are required: with four selected, nothing is copied and the panel stays
        // open.
        if (selectedPokerCards.Count != maxSelectedCards)
        {
            Debug.Log($"需要选择{maxSelectedCards}张扑克牌。");
            return; // 如果卡牌数量不匹配，直接返回
        }

        // 将选中的卡片填充到玩家的扑克牌槽中
        List<string> selectedCardNames = new List<string>();
        for (int i = 0; i < selectedPokerCards.Count; i++)
        {
            // playerPokerCardSlots needs at least five entries; tinting each copied slot white
            // makes a slot that was hidden with Color.clear visible again.
            playerPokerCardSlots[i].sprite = selectedPokerCards[i].sprite;
            playerPokerCardSlots[i].color = Color.white; // 设置颜色为白色

            string cardName = selectedPokerCards[i].sprite.name; // 获取卡片名称，如 "Spade_5"
            selectedCardNames.Add(cardName);
        }

        // Convert selectedCards to Card objects
        List<Card> selectedCards = selectedCardNames.Select(value => ParseCardValue(value)).ToList();
        
        // Evaluate the hand
        HandValueCalculator.HandValue handValue = handValueCalculator.EvaluateHand(selectedCards);
        // For example, A, K, 10, 2 and J give 1 + 13 + 10 + 2 + 11 = 37; this total and handValue
        // feed only the log lines below.
        int totalValue = selectedCards.Sum(card => card.Rank); // Assuming ACE=1, 10=10, J=11, Q=12, K=13

        // Log the selected cards and their total value
        string formattedCards = string.Join(", ", selectedCards.Select(card => $"{card.CardSuit}_{card.Rank}"));
        Debug.Log($"Player 1 has selected the following cards: {formattedCards}.");
        Debug.Log($"Hand Rank: {handValue.Rank}");
        Debug.Log($"Total Hand Value: {totalValue}");
        Debug.Log($"Main Cards: {string.Join(", ", handValue.MainCards.Select(card => $"{card.CardSuit}_{card.Rank}"))}");
        Debug.Log($"Kickers: {(handValue.Kickers.Any() ? string.Join(", ", handValue.Kickers.Select(card => $"{card.CardSuit}_{card.Rank}")) : "None")}");


        // Reached only when all five names parse; a name that fails throws before this point,
        // which leaves the slots filled, the panel open and the selection kept.
        UpdatePlayerPokerCardSlot(true); // 更新本地属性并同步
        selectedPokerCards.Clear();
        HidePickPokerPanel(); // 隐藏窗口
    }

    private void OnPickPokerButtonClick()
    {
        selectedPokerCards.Clear();
        ShowPickPokerPanel(); // 显示窗口
    }

    

    public void ShowPickPokerPanel()
    {
        // Each opening untints the grid and drops any selection left from a panel that was closed
        // without confirming.
        ResetPokerDeck(); // 重置扑克牌状态
        pickPokerPanel.SetActive(true);
    }

    private void HidePickPokerPanel()
    {
        pickPokerPanel.SetActive(false);
    }
    
    // 重置扑克牌桌面，恢复所有扑克牌为未选择状态
    private void ResetPokerDeck()
    {
        // Only the tint is reset; sprites and click listeners stay as they are.
        foreach (Transform cardTransform in pokerDeckContainer.transform)
        {
            Image cardImage = cardTransform.GetComponent<Image>();
            if (cardImage != null)
            {
                cardImage.color = Color.white; // 恢复为默认颜色
            }
        }
        selectedPokerCards.Clear();
    }

    // Method to parse a card name and return a Card object
    private Card ParseCardValue(string cardName)
    {
        // Expects Suit_Rank with exactly one underscore. The suit matches in any case and letter
        // ranks in either case, so "heart_q" gives Heart 12 and "Club_10" gives Club 10, while
        // "Spade_1", "Spade_11" and "Joker" throw ArgumentException.
        if (string.IsNullOrEmpty(cardName))
            throw new System.ArgumentException("Card name cannot be null or empty.");

        string[] parts = cardName.Split('_');
        if (parts.Length != 2)
            throw new System.ArgumentException("Invalid card name format. Expected format: Suit_Rank");

        string suitString = parts[0].ToLower();
        string rankString = parts[1].ToUpper();

        Card.Suit suit;
        switch (suitString)
        {
            case "spade":
                suit = Card.Suit.Spade;
                break;
            case "heart":
                suit = Card.Suit.Heart;
                break;
            case "club":
                suit = Card.Suit.Club;
                break;
            case "diamond":
                suit = Card.Suit.Diamond;
                break;
            default:
                throw new System.ArgumentException("Invalid suit: " + parts[0]);
        }

        int rank;
        switch (rankString)
        {
            case "A":
                rank = 1;
                break;
            case "K":
                rank = 13;
                break;
            case "Q":
                rank = 12;
                break;
            case "J":
                rank = 11;
                break;
            default:
                // Numbers are parsed from the original text, and only 2 to 10 are accepted, so 1
                // and 11 to 13 must be written as A, J, Q or K.
                if (!int.TryParse(parts[1], out rank) || rank < 2 || rank > 10)
                    throw new System.ArgumentException("Invalid rank: " + parts[1]);
                break;
        }

        return new Card(rank, suit);
    }
    
    // 检查玩家槽位是否被占用，如果没有则触发伤害
    public void CheckPlayerPokerSlotAndHandleDamage()
    {
        // Damage falls on the local player as soon as any of its poker slots is empty or holds the
        // default sprite.
        if (!IsPokerCardSlotOccupied())
        {
            heartManager.TakeDamageSelf();
        }
    }
    
    
    /// <summary>
    /// 检查是否所有玩家的卡槽都已被占用
    /// </summary>
    /// <returns>如果所有玩家的卡槽都被占用则返回 true，否则返回 false</returns>
    public bool AreAllPlayerPokerSlotsOccupied()
    {
        // 检查扑克牌槽是否被占用
        if (!IsPokerCardSlotOccupied())
        {
            return false;
        }

        // 检查其他玩家是否有牌槽被占用
        return CheckOtherPlayersPokerSlots();
    }
    
    /// <summary>
    /// 检查其他玩家是否有牌槽被占用
    /// </summary>
    /// <returns>如果所有其他玩家的牌槽都被占用则返回 true，否则返回 false</returns>
    private bool CheckOtherPlayersPokerSlots()
    {
        // 遍历所有玩家，检查他们的扑克牌槽是否都被占用
        foreach (var player in PhotonNetwork.PlayerList)
        {
            // With no other players the loop rejects nothing and the result is true; one player
            // missing the key or holding false ends the check at once.
            if (player != PhotonNetwork.LocalPlayer)
            {
                Debug.Log($"Checking properties for player: {player.NickName}");
                if (player.CustomProperties == null)
                {
                    Debug.Log($"CustomProperties is null for player: {player.NickName}");
                    return false;
                }

                if (!player.CustomProperties.ContainsKey("IsPokerCardSlotOccupied"))
                {
                    Debug.Log($"IsPokerCardSlotOccupied not found in CustomProperties for player: {player.NickName}");
                    return false;
                }

                // 如果有玩家的扑克牌槽没有被占用，返回 false
                if (!(bool)player.CustomProperties["IsPokerCardSlotOccupied"])
                {
                    return false;
                }
            }
        }

        // 如果所有玩家都有牌槽被占用，返回 true
        return true;
    }
    
    public bool IsPokerCardSlotOccupied()
    {
        // An empty slot array counts as occupied, because no slot can fail the test; otherwise
        // every slot needs a sprite other than defaultCardSprite.
        foreach (var slot in playerPokerCardSlots)
        {
            if (slot.sprite == null || slot.sprite == defaultCardSprite)
            {
                return false;
            }
        }
        return true;
    }
    
    public void UpdatePlayerPokerCardSlot(bool isOccupied)
    {
        // The flag is published as a player property for other clients'
        // CheckOtherPlayersPokerSlots and is also sent by RPC to every copy of this component;
        // neither step looks at the slot sprites.
        isPokerCardSlotOccupied = isOccupied;

        // 设置自定义属性
        Player player = PhotonNetwork.LocalPlayer;
        ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
        customProperties.Add("IsPokerCardSlotOccupied", isPokerCardSlotOccupied);
        player.SetCustomProperties(customProperties);

        photonView.RPC("SyncPokerCardSlotStatus", RpcTarget.All, isPokerCardSlotOccupied);
    }
    
    public void RemovePokerCardFromSlot()
    {
        // Only the flag and the property change here; the slot sprites are left alone, and
        // ClearPokerSlot resets them separately.
        UpdatePlayerPokerCardSlot(false);
    }
    
    [PunRPC]
    private void SyncPokerCardSlotStatus(bool status)
    {
        isPokerCardSlotOccupied = status;
    }
    
    public List<Sprite> GetPlayerPokerCardsInSlots()
    {
        // Empty and default slots are skipped, so the list can be shorter than the slot array; it
        // keeps slot order.
        List<Sprite> cardSprites = new List<Sprite>();
        foreach (var slot in playerPokerCardSlots)
        {
            if (slot.sprite != null && slot.sprite != defaultCardSprite)
            {
                cardSprites.Add(slot.sprite);
            }
        }

        return cardSprites;
    }
    
    public List<Sprite> GetOpponentPokerCardsInSlots()
    {
        List<Sprite> cardSprites = new List<Sprite>();
        foreach (var slot in opponentPokerCardSlots)
        {
            if (slot.sprite != null && slot.sprite != defaultCardSprite)
            {
                cardSprites.Add(slot.sprite);
            }
        }

        return cardSprites;
    }
    
    [PunRPC]
    void SyncPlayerPokerCardToOpponent()
    {
        // Runs on the client that receives this RPC, which sends its own cards to each other
        // player one at a time.
        List<Sprite> playerCardSprites = GetPlayerPokerCardsInSlots();
    
        // 遍历所有玩家
        foreach (Player player in PhotonNetwork.PlayerList)
        {
            if (player != PhotonNetwork.LocalPlayer)
            {
                // 获取本地玩家的卡牌，并同步到对手。Sprites cannot be sent, so their names are, as
                // one string[] argument.
                photonView.RPC("ShowOpponentPokerCards", player, new object[] { playerCardSprites.Select(sprite => sprite.name).ToArray() });
            }
        }
    }
    
    [PunRPC]
    void ShowOpponentPokerCards(string[] spriteNames)
    {
        // Names fill slots from index 0; names beyond the slot count are ignored, and slots past
        // the last name keep their previous sprites.
        for (int i = 0; i < spriteNames.Length && i < opponentPokerCardSlots.Length; i++)
        {
            if (opponentPokerCardSlots[i] != null)
            {
                // A name with no matching asset under Resources/Sprites/Poker_Card loads as null.
                opponentPokerCardSlots[i].sprite = Resources.Load<Sprite>("Sprites/Poker_Card/" + spriteNames[i]);
                opponentPokerCardSlots[i].color = Color.white;
            }
        }
    }
    
    public void UpdateOpponentCardSlot(Sprite cardSprite, int slotIndex)
    {
        // An index outside the opponent slots is ignored without any message.
        if (slotIndex >= 0 && slotIndex < opponentPokerCardSlots.Length)
        {
            opponentPokerCardSlots[slotIndex].sprite = cardSprite;
            opponentPokerCardSlots[slotIndex].color = Color.white;
        }
    }
    
    /// <summary>
    /// Resets every local player and opponent slot and this player's slot property, then asks the
    /// other clients to reset their slots through RPC_ClearPokerSlotForOpponent.
    /// </summary>
    public void ClearPokerSlot()
    {
        // This publishes the false property and sends the RPC before the sprites below are reset.
        RemovePokerCardFromSlot();
        // 清空本地槽
        foreach (var slot in playerPokerCardSlots)
        {
            slot.sprite = defaultCardSprite;
            slot.color = Color.clear;
        }

        foreach (var slot in opponentPokerCardSlots)
        {
            slot.sprite = defaultCardSprite;
            slot.color = Color.clear;
        }
        
        isPokerCardSlotOccupied = false;

        // 通知对手同步清空
        photonView.RPC("RPC_ClearPokerSlotForOpponent", RpcTarget.Others);
    }
    
    [PunRPC]
    private void RPC_ClearPokerSlotForOpponent()
    {
        // 清空本地对手槽
        foreach (var slot in playerPokerCardSlots)
        {
            slot.sprite = defaultCardSprite;
            slot.color = Color.clear;
        }

        foreach (var slot in opponentPokerCardSlots)
        {
            slot.sprite = defaultCardSprite;
            slot.color = Color.clear;
        }

        // Receivers reset only their local flag and sprites; their own IsPokerCardSlotOccupied
        // property keeps its last published value.
        isPokerCardSlotOccupied = false;
    }

}
