/*
 * Manages the local player's number card slot and a second slot that shows the opponent's card,
 * and publishes whether the local slot is filled. Filling or emptying the slot sets the
 * IsCardSlotOccupied player property through Photon and sends SyncCardSlotStatus to every client.
 * Other clients read that property in CheckOtherPlayersSlots. Cards reach opponents by sprite name
 * through SyncPlayerCardToOpponent and ShowOpponentCard, and ClearNumberSlot resets the slots here
 * and on the other clients.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviourPun
{
    /// <summary>
    /// The first Awake sets this; any later instance destroys its own game object, so Instance
    /// keeps the first one.
    /// </summary>
    public static UIManager Instance;
    public Image playerNumberCardSlot; // 玩家的数字牌槽
    public Image opponentNumberCardSlot; // 其他玩家的数字牌槽
    public Sprite defaultCardSprite; // 默认的“空”牌图片
    public HeartManager heartManager;
    private bool isCardSlotOccupied = false;

    void Awake()
    {
        // 确保 UIManager 是单例
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A player's properties go with it into its next room, so each game starts with the slot
    /// property false.
    /// </summary>
    void Start()
    {
        RemoveCardFromSlot();
    }

    public void UpdatePlayerCardSlot(Sprite cardSprite)
    {
        playerNumberCardSlot.sprite = cardSprite;
        playerNumberCardSlot.color = Color.white;
        isCardSlotOccupied = true;
        
        // 设置自定义属性
        Player player = PhotonNetwork.LocalPlayer;
        ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
        customProperties.Add("IsCardSlotOccupied", isCardSlotOccupied);
        // Photon merges this key into the local player's properties and relays it, so remote
        // clients see the new value in CustomProperties once it arrives.
        player.SetCustomProperties(customProperties);

        // RpcTarget.All includes this client, so every copy of this photon view's component gets
        // the same flag.
        photonView.RPC("SyncCardSlotStatus", RpcTarget.All, isCardSlotOccupied);
    }

    public bool IsCardSlotOccupied()
    {
        // A slot counts as filled only when it holds a sprite other than defaultCardSprite; the
        // bool field is not consulted here.
        return playerNumberCardSlot.sprite != null && playerNumberCardSlot.sprite != defaultCardSprite;
    }
    
    public void RemoveCardFromSlot()
    {
        playerNumberCardSlot.sprite = defaultCardSprite;
        // Color.clear hides the default sprite, so the slot looks empty.
        playerNumberCardSlot.color = Color.clear;
        isCardSlotOccupied = false;

        // 设置自定义属性
        Player player = PhotonNetwork.LocalPlayer;
        ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
        customProperties.Add("IsCardSlotOccupied", isCardSlotOccupied);
        player.SetCustomProperties(customProperties);

        photonView.RPC("SyncCardSlotStatus", RpcTarget.All, isCardSlotOccupied);
    }
    
    public Sprite GetCardInSlot()
    {
        return playerNumberCardSlot.sprite;
    }
    
    [PunRPC]
    private void SyncCardSlotStatus(bool status)
    {
        isCardSlotOccupied = status;
    }

    /// <summary>
    /// Damage applies only to the local player, and only when its own slot is empty at the moment
    /// of the call.
    /// </summary>
    public void CheckPlayerSlotAndHandleDamage()
    {
        if (!IsCardSlotOccupied())
        {
            heartManager.TakeDamageSelf();
        }
    }


    /// <summary>
    /// The local check reads the player's own slot, as AreAllPlayerPokerSlotsOccupied does.
    /// </summary>
    public bool AreAllPlayerSlotsOccupied()
    {
        if (!IsCardSlotOccupied())
        {
            return false;
        }

        return CheckOtherPlayersSlots();
    }

    private bool CheckOtherPlayersSlots()
    {
        // With no other players the loop rejects nothing and the result is true; a player with no
        // properties, no key or a false value ends the check with false at once.
        foreach (var player in PhotonNetwork.PlayerList)
        {
            if (player != PhotonNetwork.LocalPlayer)
            {
                Debug.Log($"Checking properties for player: {player.NickName}");
                if (player.CustomProperties == null)
                {
                    Debug.Log($"CustomProperties is null for player: {player.NickName}");
                    return false;
                }

                if (!player.CustomProperties.ContainsKey("IsCardSlotOccupied"))
                {
                    Debug.Log($"IsCardSlotOccupied not found in CustomProperties for player: {player.NickName}");
                    return false;
                }

                if (!(bool)player.CustomProperties["IsCardSlotOccupied"])
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns null when no UIManager in the scene is owned by that player.
    /// </summary>
    public Sprite GetOpponentCardSprite(Player player)
    {
        UIManager opponentUIManager = FindOpponentUIManager(player);
        if (opponentUIManager != null)
        {
            return opponentUIManager.GetCardInSlot();
        }
        return null;
    }
    
    public void UpdateOpponentCardSlot(Sprite cardSprite)
    {
        opponentNumberCardSlot.sprite = cardSprite;
        opponentNumberCardSlot.color = Color.white;
    }
    
    private UIManager FindOpponentUIManager(Player player)
    {
        // 查找场景中的所有UIManager实例，并找到属于这个玩家的那个
        UIManager[] uiManagers = FindObjectsOfType<UIManager>();
        // Returns the first instance whose photon view is owned by the given player;
        // FindObjectsOfType scans only active objects.
        foreach (var uiManager in uiManagers)
        {
            if (uiManager.photonView.Owner == player)
            {
                return uiManager;
            }
        }

        return null;
    }
    
    [PunRPC]
    void SyncPlayerCardToOpponent()
    {
        // 遍历所有玩家
        foreach (Player player in PhotonNetwork.PlayerList)
        {
            
            if (player != PhotonNetwork.LocalPlayer)
            {
                // 获取本地玩家的卡牌，并同步到对手
                Sprite playerCardSprite = UIManager.Instance.GetCardInSlot();
                // Only the sprite name is sent, so the slot must hold a sprite, and the receiver
                // must find an asset of that name under Resources/Sprites/Number_Card.
                photonView.RPC("ShowOpponentCard", player, playerCardSprite.name);
            }
        }
    }


    [PunRPC]
    private void ShowOpponentCard(string spriteName)
    {
        if (opponentNumberCardSlot != null)
        {
            // Resources.Load returns null when no sprite of that name exists there, which leaves
            // the slot with no sprite.
            opponentNumberCardSlot.sprite = Resources.Load<Sprite>("Sprites/Number_Card/" + spriteName);
            opponentNumberCardSlot.color = Color.white;
        }
    }
    
    /// <summary>
    /// Resets both local slots and this player's slot property, then asks the other clients to
    /// reset their slots the same way.
    /// </summary>
    public void ClearNumberSlot()
    {
        RemoveCardFromSlot();
        // 清空本地槽
        playerNumberCardSlot.sprite = defaultCardSprite;
        playerNumberCardSlot.color = Color.clear;
        // RemoveCardFromSlot does not touch the opponent slot, so it is reset here.
        opponentNumberCardSlot.sprite = defaultCardSprite;
        opponentNumberCardSlot.color = Color.clear;
        isCardSlotOccupied = false;

        // 通知对手同步清空
        photonView.RPC("RPC_ClearNumberSlotForOpponent", RpcTarget.Others);
    }
    
    [PunRPC]
    private void RPC_ClearNumberSlotForOpponent()
    {
        // 清空本地对手槽
        playerNumberCardSlot.sprite = defaultCardSprite;
        playerNumberCardSlot.color = Color.clear;
        opponentNumberCardSlot.sprite = defaultCardSprite;
        opponentNumberCardSlot.color = Color.clear;
        isCardSlotOccupied = false;
    }
}
