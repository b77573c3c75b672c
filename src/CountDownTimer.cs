/*
 * Drives a networked loop of six timed phases: the Photon master client starts each phase and
 * sends its phase and duration to the other clients by RPC. Every client runs its own countdown
 * coroutine. At zero, each client advances its local phase and runs the slot and reused-card
 * checks or compares its poker hand with the opponent's; only the master starts the next phase.
 * Card choices cross the network as sprite names that receivers reload from Resources and, for
 * poker cards, parse into Card values. Poker sprites from finished rounds collect in
 * usedPokerCardDeck so later rounds can spot repeats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using System.Linq;

public class CountDownTimer : MonoBehaviourPunCallbacks
{
    public Text phaseText;
    public Text countdownText;
    /// <summary>
    /// Seconds left in the running phase. The coroutine counts it down each frame, and
    /// RequestPhaseTimer sends it to the others, so a late joiner resumes with the remaining time
    /// rather than a full phase.
    /// </summary>
    public float currentTime;
    /// <summary>
    /// Poker card sprites from earlier rounds, filled by StoreUsedCards and SyncUsedPokerCardDeck
    /// and only ever added to in this class; CheckUsedPokerCards treats any sprite found here as a
    /// repeat.
    /// </summary>
    public List<Sprite> usedPokerCardDeck = new();
    public Phase currentPhase;
    /// <summary>
    /// Handle to the running PhaseTimer so a restart can stop it first; with two timers alive, both
    /// would reach OnCountdownEnd and advance the phase twice.
    /// </summary>
    private IEnumerator countdownCoroutine;

    // 各种脚本引用
    public CalculationScript calculationScript;
    public HeartManager heartManager;
    public NumberCardController numberCardController;
    public HandValueCalculator handValueCalculator;
    /// <summary>
    /// Phases run in declaration order and wrap from Change back to Check_Card; with
    /// GetPhaseDuration's values one cycle without replays lasts 10+15+10+20+10+1 = 66 seconds.
    /// </summary>
    public enum Phase
    {
        Check_Card,
        Pick_Card,
        Check_Number,
        Pick_Poker,
        Settlement,
        Change,
    }

    void Start()
    {
        // Only the master drives phase changes; other clients wait for SyncPhaseAndTimer.
        if (PhotonNetwork.IsMasterClient)
        {
            // Sent before currentPhase is set here, so it carries the fields' current values to
            // the other clients; StartNextPhase then resyncs them with Check_Card and its full
            // duration.
            RequestPhaseTimer();
            currentPhase = Phase.Check_Card;

            StartNextPhase();
        }
    }

    /// <summary>
    /// Master-only step that times the current phase: it restarts the local coroutine, then sends
    /// phase and duration to the other clients, which start their own timers from the same values.
    /// </summary>
    void StartNextPhase()
    {
        float duration = GetPhaseDuration();

        // 停止之前的协程并启动新的协程
        if (countdownCoroutine != null)
        {
            StopCoroutine(countdownCoroutine);
        }
        countdownCoroutine = PhaseTimer(duration);
        StartCoroutine(countdownCoroutine);

        // 通过 RPC 同步阶段和倒计时
        photonView.RPC("SyncPhaseAndTimer", RpcTarget.Others, currentPhase, duration);
        // Broadcasts the phase name to all clients, this one included, so every label is set by
        // the same RPC.
        UpdatePhaseText();
    }

    /// <summary>
    /// Seconds for each phase; any value not listed falls back to 10.
    /// </summary>
    float GetPhaseDuration()
    {
        switch (currentPhase)
        {
            case Phase.Check_Card:
                return 10f;
            case Phase.Pick_Card:
                return 15f;
            case Phase.Check_Number:
                return 10f;
            case Phase.Pick_Poker:
                return 20f;
            case Phase.Settlement:
                return 10f;
            case Phase.Change:
                return 1f;
            default:
                return 10f;
        }
    }

    /// <summary>
    /// Called by SyncPhaseAndTimer. It restarts the local timer without touching currentPhase, so
    /// the phase must already be set when it runs.
    /// </summary>
    [PunRPC]
    void StartPhaseTimer(float duration)
    {
        currentTime = duration;
        Debug.Log($"开始 {currentPhase} 阶段");

        // 停止之前的协程并启动新的协程
        if (countdownCoroutine != null)
        {
            StopCoroutine(countdownCoroutine);
        }
        countdownCoroutine = PhaseTimer(duration);
        StartCoroutine(countdownCoroutine);
    }

    /// <summary>
    /// Counts down by frame time, so the last value usually overshoots below zero: with 0.01 left
    /// and a 0.02 frame, currentTime becomes -0.01, the loop exits and the label is forced to 0.0.
    /// Each frame sends an RPC with the formatted time to all clients. At the end, every client
    /// running this coroutine calls OnCountdownEnd itself.
    /// </summary>
    IEnumerator PhaseTimer(float duration)
    {
        currentTime = duration;

        while (currentTime > 0)
        {
            currentTime -= Time.deltaTime;
            UpdateCountdownText(currentTime.ToString("F1"));
            yield return null;
        }

        UpdateCountdownText("0.0");
        Debug.Log($"结束 {currentPhase} 阶段");

        OnCountdownEnd();
    }

    /// <summary>
    /// Runs on every client when its own timer ends, so each client advances its own currentPhase;
    /// only the master then starts the next phase and resyncs the rest. The Pick_Card and
    /// Pick_Poker checks run before the transition so an incomplete round can replay the same
    /// phase.
    /// </summary>
    void OnCountdownEnd()
    {
        // Pick Card 阶段
        if (currentPhase == Phase.Pick_Card)
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.CheckPlayerSlotAndHandleDamage();
                if (!UIManager.Instance.AreAllPlayerSlotsOccupied())
                {
                    Debug.Log("有玩家的卡槽为空，重新开始 Pick_Card 阶段。");
                    // Returns before the switch, so currentPhase stays Pick_Card and the master
                    // restarts the same phase with its full duration.
                    if (PhotonNetwork.IsMasterClient)
                    {
                        StartNextPhase();
                    }
                    return;
                }
            }
            else
            {
                Debug.LogError("UIManager.Instance is null.");
            }
        }

        // Pick Poker 阶段
        if (currentPhase == Phase.Pick_Poker)
        {
            if (UIPanelController.Instance != null)
            {
                UIPanelController.Instance.CheckPlayerPokerSlotAndHandleDamage();
                if (!UIPanelController.Instance.AreAllPlayerPokerSlotsOccupied())
                {
                    Debug.Log("有玩家的扑克卡槽为空，重新开始 Pick_Poker 阶段。");
                    if (PhotonNetwork.IsMasterClient)
                    {
                        StartNextPhase();
                    }
                    return;
                }
            }
            else
            {
                Debug.LogError("UIPanelController.Instance is null.");
            }
        }

        // 阶段转移
        switch (currentPhase)
        {
            case Phase.Check_Card:
                currentPhase = Phase.Pick_Card;
                break;

            case Phase.Pick_Card:
                currentPhase = Phase.Check_Number;
                // 检查位置卡阶段结束时的操作
                if (CheckAllPlayersCardSlot())
                {
                    // Every player must have flagged their number card slot in Photon custom
                    // properties before any card is revealed. The RPC goes to all clients, and
                    // each receiver then sends its own card to the others.
                    photonView.RPC("SyncPlayerCardToOpponent", RpcTarget.All);
                }
                else
                {
                    Debug.Log("Not all player card slots are occupied.");
                }
                break;

            case Phase.Check_Number:
                currentPhase = Phase.Pick_Poker;
                break;

            case Phase.Pick_Poker:
                currentPhase = Phase.Settlement;
                // 检查扑克牌阶段结束时的操作
                if (CheckAllPlayersPokerCardSlot())
                {
                    // Same gate for the poker slots, using IsPokerCardSlotOccupied; each receiver
                    // then sends its poker card names to the others.
                    photonView.RPC("SyncPlayerPokerCardToOpponent", RpcTarget.All);
                }
                else
                {
                    Debug.Log("Not all player card slots are occupied.");
                }
                break;

            case Phase.Settlement:
                // The CalculationScript check comes first, then the reused-card check. The hand
                // comparison runs only when both return false, so a repeated card costs one
                // self-damage and skips the comparison for this client.
                if (!calculationScript.CheckPlayerCardValues())
                {
                    if (!CheckUsedPokerCards())
                    {
                        EvaluateAndHandlePokerHands();
                    }
                }
                currentPhase = Phase.Change;
                break;

            case Phase.Change:
                // StoreUsedCards reads the poker slots, so it must run before ClearPokerSlot
                // empties them; otherwise this round's cards would never reach usedPokerCardDeck.
                StoreUsedCards();
                UIManager.Instance.ClearNumberSlot();
                UIPanelController.Instance.ClearPokerSlot();
                currentPhase = Phase.Check_Card;
                break;
        }

        // 开始下一个阶段
        if (PhotonNetwork.IsMasterClient)
        {
            StartNextPhase();
        }
    }
    /// <summary>
    /// Invoked on all clients; each one sends the name of the sprite in its own number slot to
    /// everyone else, so each client's opponent slot ends up with the other player's card.
    /// </summary>
    [PunRPC]
    void SyncPlayerCardToOpponent()
    {
        string spriteName = UIManager.Instance.GetCardInSlot().name;
        photonView.RPC("ShowOpponentCard", RpcTarget.Others, spriteName);
    }

    /// <summary>
    /// For each remote player, asks UIManager for that player's card sprite and puts it in the
    /// opponent slot.
    /// </summary>
    [PunRPC]
    void ShowOpponentNumberCard()
    {
        foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
        {
            if (player != PhotonNetwork.LocalPlayer)
            {
                Sprite opponentSprite = UIManager.Instance.GetOpponentCardSprite(player);
                UIManager.Instance.UpdateOpponentCardSlot(opponentSprite);
            }
        }
    }

    /// <summary>
    /// True only if every player in the room has IsCardSlotOccupied set to true. A missing key
    /// counts as empty, the stored value must be a bool for the cast to succeed, and an empty
    /// player list yields true.
    /// </summary>
    bool CheckAllPlayersCardSlot()
    {
        foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
        {
            if (!player.CustomProperties.ContainsKey("IsCardSlotOccupied") || !(bool)player.CustomProperties["IsCardSlotOccupied"])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same rule as CheckAllPlayersCardSlot, over IsPokerCardSlotOccupied.
    /// </summary>
    bool CheckAllPlayersPokerCardSlot()
    {
        foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
        {
            if (!player.CustomProperties.ContainsKey("IsPokerCardSlotOccupied") || !(bool)player.CustomProperties["IsPokerCardSlotOccupied"])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Called on all clients; each sends the sprite names in its own poker slots to the others.
    /// </summary>
    [PunRPC]
    void SyncPlayerPokerCardToOpponent()
    {
        var spriteNames = UIPanelController.Instance.GetPlayerPokerCardsInSlots()
                             .Select(sprite => sprite.name)
                             .ToList();

        // The string array is wrapped in an object array so Photon receives it as one argument.
        // Passed bare, C# would take the string[] itself as the params object[] and spread the
        // names as separate arguments.
        photonView.RPC("ShowOpponentPokerCards", RpcTarget.Others, new object[] { spriteNames.ToArray() });
    }

    /// <summary>
    /// Shows as many cards as both the name list and the opponent slots allow, and evaluates them
    /// for the log only; nothing here changes health or the phase.
    /// </summary>
    [PunRPC]
    void ShowOpponentPokerCards(string[] spriteNames)
    {
        List<Card> opponentCards = new List<Card>();

        // 使用索引遍历洗数组和槽位
        for (int i = 0; i < spriteNames.Length && i < UIPanelController.Instance.opponentPokerCardSlots.Length; i++)
        {
            // Names must match files under Resources/Sprites/Poker_Card; a name with no file
            // yields a null sprite, which is still passed to the slot.
            Sprite spriteToShow = Resources.Load<Sprite>("Sprites/Poker_Card/" + spriteNames[i]);
            UIPanelController.Instance.UpdateOpponentCardSlot(spriteToShow, i);

            // A name that fails to parse is logged and skipped, so its sprite is still shown but
            // it is left out of the evaluated hand.
            try
            {
                Card card = ParseCardValue(spriteNames[i]);
                opponentCards.Add(card);
            }
            catch (System.ArgumentException ex)
            {
                Debug.LogError("Error parsing card value: " + ex.Message);
            }
        }
        // 计算对手牌型
        if (opponentCards.Any())
        {
            var handValue = handValueCalculator.EvaluateHand(opponentCards);
            // Plain rank total for the log, with A counted as 1: Heart_A and Spade_K give 14.
            int sum = opponentCards.Sum(card => card.Rank);
            string cardDescriptions = string.Join(", ", opponentCards.Select(card => $"{card.CardSuit}_{card.Rank}")) + ".";
            Debug.Log($"Opponent has selected the following cards: {cardDescriptions}");
            Debug.Log($"Hand Rank: {handValue.Rank}");
            Debug.Log($"Total Hand Value: {sum}");

            string mainCardsDescription = string.Join(", ", handValue.MainCards.Select(card => $"{card.CardSuit}_{card.Rank}"));
            Debug.Log($"Main Cards: {mainCardsDescription}");

            if (handValue.Kickers.Any())
            {
                string kickersDescription = string.Join(", ", handValue.Kickers.Select(card => $"{card.CardSuit}_{card.Rank}"));
                Debug.Log($"Kickers: {kickersDescription}");
            }
            else
            {
                Debug.Log("Kickers: None");
            }
        }
        else
        {
            Debug.Log("No valid poker cards were parsed.");
        }
    }

    /// <summary>
    /// A client that joins after the master asks it by RPC for the current phase and remaining
    /// time; the master only refreshes the phase label.
    /// </summary>
    public override void OnJoinedRoom()
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            photonView.RPC("RequestPhaseTimer", RpcTarget.MasterClient);
        }
        else
        {
            UpdatePhaseText();
        }
    }

    [PunRPC]
    void RequestPhaseTimer()
    {
        // Sends currentTime, the time left, rather than a full duration, and targets every other
        // client, so clients already in the room also restart their timers from the master's
        // remaining time.
        photonView.RPC("SyncPhaseAndTimer", RpcTarget.Others, currentPhase, currentTime);
    }

    /// <summary>
    /// Sets the phase first because StartPhaseTimer relies on it, then restarts the timer; the
    /// UpdatePhaseText call here also broadcasts the label to all clients.
    /// </summary>
    [PunRPC]
    void SyncPhaseAndTimer(Phase phase, float duration)
    {
        currentPhase = phase;
        StartPhaseTimer(duration);
        UpdatePhaseText();
    }

    void UpdatePhaseText()
    {
        photonView.RPC("RPC_UpdatePhaseText", RpcTarget.All, currentPhase.ToString());
    }

    [PunRPC]
    void RPC_UpdatePhaseText(string phaseText)
    {
        if (this.phaseText != null)
        {
            this.phaseText.text = phaseText;
        }
    }

    /// <summary>
    /// Called every frame by PhaseTimer, so one RPC per frame goes to all clients, this one
    /// included.
    /// </summary>
    void UpdateCountdownText(string timeText)
    {
        photonView.RPC("RPC_UpdateCountdownText", RpcTarget.All, timeText);
    }

    [PunRPC]
    void RPC_UpdateCountdownText(string timeText)
    {
        if (countdownText != null)
        {
            countdownText.text = timeText;
        }
    }

    /// <summary>
    /// Loads the opponent's number card from Resources/Sprites/Number_Card by name. Empty names and
    /// names with no sprite make no slot update.
    /// </summary>
    [PunRPC]
    void ShowOpponentCard(string spriteName)
    {
        if (!string.IsNullOrEmpty(spriteName))
        {
            Sprite spriteToShow = Resources.Load<Sprite>("Sprites/Number_Card/" + spriteName);
            if (spriteToShow != null)
            {
                UIManager.Instance.UpdateOpponentCardSlot(spriteToShow);
            }
        }
    }

    /// <summary>
    /// Records both players' poker sprites from this round locally, then sends their names to the
    /// other clients so they can record them too. Local adds do not check for duplicates, while
    /// SyncUsedPokerCardDeck does.
    /// </summary>
    void StoreUsedCards()
    {
        List<Sprite> playerCardsInSlots = UIPanelController.Instance.GetPlayerPokerCardsInSlots();
        List<Sprite> opponentCardsInSlots = UIPanelController.Instance.GetOpponentPokerCardsInSlots();

        // 将玩家卡槽中的卡片保存到全局的 usedPokerCardDeck
        foreach (Sprite card in playerCardsInSlots)
        {
            if (card != null)
            {
                usedPokerCardDeck.Add(card);
            }
        }

        // 将对手卡槽中的卡片保存到全局的 usedPokerCardDeck
        foreach (Sprite card in opponentCardsInSlots)
        {
            if (card != null)
            {
                usedPokerCardDeck.Add(card);
            }
        }

        // 获取玩家和对手卡槽中的卡片名称列表
        var playerCardSpriteNames = playerCardsInSlots.Select(sprite => sprite.name).ToList();
        var opponentCardSpriteNames = opponentCardsInSlots.Select(sprite => sprite.name).ToList();

        // 通过 RPC 调用发送这两个数组到对方的客户端以便对方存储
        photonView.RPC("SyncUsedPokerCardDeck", RpcTarget.Others, playerCardSpriteNames.ToArray(), opponentCardSpriteNames.ToArray());
    }

    [PunRPC]
    void SyncUsedPokerCardDeck(string[] playerCardSpriteNames, string[] opponentCardSpriteNames)
    {
        // The sender's own cards arrive as playerCardSpriteNames and its opponent's as
        // opponentCardSpriteNames; both lists are merged, so the split does not matter here.
        foreach (string spriteName in playerCardSpriteNames.Concat(opponentCardSpriteNames))
        {
            Sprite cardSprite = Resources.Load<Sprite>("Sprites/Poker_Card/" + spriteName);

            // 检查 sprite 是否已经存在于全局的 usedPokerCardDeck 中，避免重复添加
            if (cardSprite != null && !usedPokerCardDeck.Contains(cardSprite))
            {
                usedPokerCardDeck.Add(cardSprite);
            }
        }
        Debug.Log("Player 2 的 usedPokerCardDeck 已更新，并与 Player 1 的卡片同步。");
    }

    /// <summary>
    /// Checks only this client's own poker slots against earlier rounds, since this round's cards
    /// are stored later, in the Change phase. It stops at the first repeat, so several repeats
    /// still cost a single OnTestDamageSelf call, and it returns true when that happens.
    /// </summary>
    public bool CheckUsedPokerCards()
    {
        // 只遍历玩家自己的卡槽，对手的重复由对手的客户端处罚
        foreach (Image card in numberCardController.player_1_Poker_Card_Slot)
        {
            if (card.sprite != null)
            {
                // 检查全局 usedPokerCardDeck 中是否包含了相同的 sprite
                if (usedPokerCardDeck.Contains(card.sprite))
                {
                    Debug.Log($"发现重复卡牌: {card.sprite.name} 在玩家扑克卡槽中");
                    heartManager.OnTestDamageSelf();
                    return true;  // 找到重复卡片后退出循环
                }
            }
        }

        Debug.Log("未发现重复卡牌");
        return false;
    }

    /// <summary>
    /// Parses a sprite name of the form Suit_Rank into a Card, ignoring case: Heart_q gives Heart
    /// 12 and spade_10 gives Spade 10. Ranks are A=1, 2 to 10, J=11, Q=12 and K=13. Club_1,
    /// Club_11, Heart_Q_2 and a name with no underscore all throw ArgumentException.
    /// </summary>
    Card ParseCardValue(string cardName)
    {
        if (string.IsNullOrEmpty(cardName))
        {
            throw new System.ArgumentException("Card name cannot be null or empty.");
        }

        string[] parts = cardName.Split('_');

        if (parts.Length != 2)
        {
            throw new System.ArgumentException("Invalid card name format. Expected format: Suit_Rank");
        }

        Card.Suit suit;
        switch (parts[0].ToLower())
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
        switch (parts[1].ToUpper())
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
                if (!int.TryParse(parts[1], out rank) || rank < 2 || rank > 10)
                {
                    throw new System.ArgumentException("Invalid rank: " + parts[1]);
                }
                break;
        }

        return new Card(rank, suit);
    }

    /// <summary>
    /// Parses both players' poker slots, evaluates each hand and damages only this client when its
    /// hand is weaker; each client makes the same comparison from its own side. Returns true only
    /// when damage was taken, so a win or a tie returns false. Unlike ShowOpponentPokerCards, a
    /// name that fails to parse throws out of this method.
    /// </summary>
    public bool EvaluateAndHandlePokerHands()
    {
        // 将玩家扑克卡片的 Sprite 转为 Card 对象列表
        var playerPokerCardsInSlots = UIPanelController.Instance.GetPlayerPokerCardsInSlots()
                                        .Select(sprite => ParseCardValue(sprite.name))
                                        .ToList();

        // 计算玩家和对手的牌型
        var playerHandValue = handValueCalculator.EvaluateHand(playerPokerCardsInSlots);
        var opponentPokerCardsInSlots = UIPanelController.Instance.GetOpponentPokerCardsInSlots()
                                        .Select(sprite => ParseCardValue(sprite.name))
                                        .ToList();
        var opponentHandValue = handValueCalculator.EvaluateHand(opponentPokerCardsInSlots);

        // 打印玩家和对手的详细牌型信息
        LogHandDetails("玩家", playerPokerCardsInSlots, playerHandValue);
        LogHandDetails("对手", opponentPokerCardsInSlots, opponentHandValue);

        // 比较玩家和对手的牌型
        int comparisonResult = CompareHands(playerHandValue, opponentHandValue);

        if (comparisonResult < 0)
        {
            heartManager.TakeDamageSelf();
            Debug.Log("对手的牌更强，玩家受到伤害。");
            return true;
        }
        else if (comparisonResult > 0)
        {
            Debug.Log("玩家的牌更强，没有受到伤害。");
        }
        else
        {
            Debug.Log("牌型相同，没有受到伤害。");
        }

        return false;
    }
    /// <summary>
    /// Returns a positive value when the player's hand is stronger, a negative one when weaker, and
    /// 0 on a tie. Hand rank decides first; on equal rank, main cards and then kickers are compared
    /// by Rank in list order. For example, kickers of 13 and 12 at the first differing index give a
    /// positive result. Both hands are indexed by the player's counts, so equal rank is taken to
    /// mean equal list lengths.
    /// </summary>
    int CompareHands(HandValueCalculator.HandValue playerHandValue, HandValueCalculator.HandValue opponentHandValue)
    {
        // 首先比较牌型等级
        if (playerHandValue.Rank != opponentHandValue.Rank)
        {
            return playerHandValue.Rank.CompareTo(opponentHandValue.Rank);
        }

        // 如果牌型等级相同，比较主要牌
        for (int i = 0; i < playerHandValue.MainCards.Count; i++)
        {
            if (playerHandValue.MainCards[i].Rank != opponentHandValue.MainCards[i].Rank)
            {
                return playerHandValue.MainCards[i].Rank.CompareTo(opponentHandValue.MainCards[i].Rank);
            }
        }

        // 如果主要牌相同，比较踢脚牌
        for (int i = 0; i < playerHandValue.Kickers.Count; i++)
        {
            if (playerHandValue.Kickers[i].Rank != opponentHandValue.Kickers[i].Rank)
            {
                return playerHandValue.Kickers[i].Rank.CompareTo(opponentHandValue.Kickers[i].Rank);
            }
        }

        // 如果所有比较都相同，返回0，表示平局
        return 0;
    }

    /// <summary>
    /// Writes one hand to the log as cards, hand rank, main cards and kickers, prefixed with the
    /// given label; it has no effect on play.
    /// </summary>
    void LogHandDetails(string playerType, List<Card> handCards, HandValueCalculator.HandValue handValue)
    {
        // 打印卡牌信息
        string cardsInfo = string.Join(", ", handCards.Select(card => $"{card.CardSuit}_{card.Rank}"));
        Debug.Log($"{playerType} 的牌: {cardsInfo}。");

        // 打印手牌等级信息
        Debug.Log($"{playerType} 的牌型等级: {handValue.Rank}");

        // 打印主要牌信息
        string mainCardsInfo = string.Join(", ", handValue.MainCards.Select(card => $"{card.CardSuit}_{card.Rank}"));
        Debug.Log($"{playerType} 的主要牌: {mainCardsInfo}");

        // 打印踢脚牌信息
        if (handValue.Kickers.Any())
        {
            string kickersInfo = string.Join(", ", handValue.Kickers.Select(card => $"{card.CardSuit}_{card.Rank}"));
            Debug.Log($"{playerType} 的踢脚牌: {kickersInfo}");
        }
        else
        {
            Debug.Log($"{playerType} 没有踢脚牌。");
        }
    }
}
