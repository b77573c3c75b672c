/*
 * Lets the player pick one number card from the hand during Pick_Card, place it in the card slot
 * held by UIManager, or send the slotted card back to the hand. Start gives each hand card a
 * Button and a hidden yellow Outline, and a click highlights one card by storing its index and
 * outline. Confirming copies that sprite into the slot and turns the hand card into cardBack,
 * which then marks the position as used and as free for a returned card. Update re-reads the timer
 * phase every frame to enable the three buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class CardSelectionHandler : MonoBehaviourPun
{
    public NumberCardController numberCardController;
    public CountDownTimer countdownTimer;
    public Button confirmButton;
    public Button downButton;
    public Button pickPokerButton;
    public UIPanelController uiPanelController;
    /// <summary>
    /// -1 means nothing is selected. It returns to -1 after a confirm, but a rejected confirm keeps
    /// the choice.
    /// </summary>
    private int selectedCardIndex = -1;
    private Outline currentOutline;
    void Start()
    {
    InitializeCardSelection();
    confirmButton.onClick.AddListener(OnConfirmNumberCardSelection);
    downButton.onClick.AddListener(OnDownButtonClick);
    pickPokerButton.onClick.AddListener(OnPickPokerButtonClick);
    }

    void Update()
    {
        UpdateButtonInteractability();
    }

    private void InitializeCardSelection()
    {
        for(int i=0; i<numberCardController.player1_Cards.Length; i++)
        {
            // A fresh copy per iteration, so each listener keeps its own index; capturing i
            // directly would give every card the loop's final value.
            int index=i;
            GameObject cardObject=numberCardController.player1_Cards[i].gameObject;
            Button button=cardObject.AddComponent<Button>();
            Outline outline=cardObject.AddComponent<Outline>();
            button.onClick.AddListener(()=>OnCardClick(index));
            outline.effectColor=Color.yellow;
            outline.enabled=false;
        }
    }

    private void UpdateButtonInteractability()
    {
        // Read every frame, so the buttons follow the timer as soon as the phase changes.
        confirmButton.interactable=countdownTimer.currentPhase==CountDownTimer.Phase.Pick_Card;
        downButton.interactable=confirmButton.interactable; // 同步down按钮交互状态
        pickPokerButton.interactable=countdownTimer.currentPhase==CountDownTimer.Phase.Pick_Poker;
    }
    
    private void OnCardClick(int index)
    {
        // Clicks outside Pick_Card are ignored, because the card Buttons themselves stay
        // interactable.
        if(!IsCardSelectable()) return;

        if(numberCardController.player1_Cards[index].sprite==numberCardController.cardBack)
        {
            Debug.Log("不能选择已使用的牌。");
            return;
        }
        
        HighlightSelectedCard(index);
    }

    private void HighlightSelectedCard(int index)
    {
        // Turning the old outline off keeps at most one card highlighted.
        if(currentOutline != null)
        {
            currentOutline.enabled=false;
        }

        selectedCardIndex=index;
        currentOutline=numberCardController.player1_Cards[selectedCardIndex].GetComponent<Outline>();
        currentOutline.enabled=true;
    }

    private bool IsCardSelectable()
    {
        return countdownTimer.currentPhase==CountDownTimer.Phase.Pick_Card;
    }
    
    private void OnConfirmNumberCardSelection()
    {
        // Needs a selection and an empty slot; otherwise nothing changes and the highlight stays.
        if(selectedCardIndex!=-1 && !UIManager.Instance.IsCardSlotOccupied())
        {
            Sprite selectedCardSprite=numberCardController.player1_Cards[selectedCardIndex].sprite;
            UIManager.Instance.UpdatePlayerCardSlot(selectedCardSprite);
            numberCardController.player1_Cards[selectedCardIndex].sprite=numberCardController.cardBack;
            selectedCardIndex=-1;

            if(currentOutline!=null)
            {
                currentOutline.enabled=false;//隐藏高光边框
                currentOutline=null;
            }
        }
    }


    private void OnDownButtonClick()
    {
        if(UIManager.Instance.IsCardSlotOccupied())
        {
            Sprite cardInSlot=UIManager.Instance.GetCardInSlot();
            // The first cardBack position is used, which need not be where the card came from: if
            // positions 0 and 2 show cardBack, the card returns to 0.
            int emptySlotIndex=FindEmptySlotIndex();

            if(emptySlotIndex >= 0)
            {
                numberCardController.player1_Cards[emptySlotIndex].sprite=cardInSlot; // 将卡牌返回到玩家手牌的第一个可用空插槽
                UIManager.Instance.RemoveCardFromSlot(); // 从卡牌插槽中移除卡牌
                Debug.Log("卡牌已返回到玩家手中的空插槽中。");
            }
            else
            {
                Debug.LogWarning("没有可用的空插槽来返回卡牌。");
            }
        }
    }
    
    private int FindEmptySlotIndex()
    {
        for(int i=0; i<numberCardController.player1_Cards.Length; i++)
        {
            if(numberCardController.player1_Cards[i].sprite == numberCardController.cardBack)
            {
                return i;
            }
        }
        return -1;
    }

    private void OnPickPokerButtonClick()
    {
        uiPanelController.ShowPickPokerPanel();
    }
    
    private void ResetCardState(Image card)
    {
        // Puts a card back to the face-down look: cardBack sprite, white tint and no highlight. A
        // card without an Outline skips that last step.
        card.sprite=numberCardController.cardBack;
        card.color=Color.white;
        Outline outline=card.GetComponent<Outline>();
        if(outline!=null)
        {
            outline.enabled=false;
        }
    }
}
