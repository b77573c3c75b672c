// Plays Unity's part for one player, inside that player's own load context: builds the four scenes as their scene
// files would, with every field the scripts read filled in, and turns the host's commands into frames and clicks.
using System;
using System.Linq;
using System.Text;
using Photon.Pun;
using Stubs.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static Func<string, string> Boot(int number, PhotonServer photon, FirebaseBackend firebase, Action<string> print, float step, int? seed)
    {
        // Every line the game logs reaches the host with the player number in front, as in "[2]
        // text".
        Engine.Log = text => print($"[{number}] {text}");
        // Adding the player number keeps the two players' random sequences apart but repeatable:
        // seed 7 gives player 1 the state 8 and player 2 the state 9. With no seed, the generator
        // is left as it is.
        if (seed != null) UnityEngine.Random.InitState(seed.Value + number);
        // These statics belong to the stub types loaded into this player's context. So the two
        // players reach the same server objects, each through separate client state.
        PhotonNetwork.Server = photon;
        Firebase.FirebaseApp.Backend = firebase;
        Engine.AddScene("LoginScene", LoginScene);
        Engine.AddScene("LobbyScene", LobbyScene);
        Engine.AddScene("LoadingScene", LoadingScene);
        Engine.AddScene("GameScene", GameScene);
        // This only marks the scene as pending. The host's first tick runs Engine.Frame, which
        // builds the scene and calls Awake.
        SceneManager.LoadScene("LoginScene");
        return command =>
        {
            string[] words = command.Split(' ', 2);
            // A tick advances one frame of step seconds and returns null, so nothing is printed.
            // Any other command is either show or an object name with optional text.
            if (command == "tick") Engine.Frame(step);
            else if (command == "show") return Show(number);
            else return Use(words[0], words.Length > 1 ? words[1] : null);
            return null;
        };
    }

    /// <summary>
    /// With no parent the object is a root. Given a parent, it is shown and hidden with that parent
    /// through activeInHierarchy.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null) where T : Component, new()
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Makes count objects named after the field and their index, from "heartsSelf[0]" to
    /// "heartsSelf[2]" for a count of 3, so Use and Show can tell them apart.
    /// </summary>
    static T[] Many<T>(string field, int count, GameObject parent = null) where T : Component, new() =>
        Enumerable.Range(0, count).Select(i => Add<T>($"{field}[{i}]", parent)).ToArray();

    /// <summary>
    /// The PhotonView sits on the script's own GameObject. PhotonView.Invoke looks for [PunRPC]
    /// methods only among the components of its own GameObject.
    /// </summary>
    static T Viewed<T>(string name, int viewId) where T : Component, new()
    {
        var component = Add<T>(name);
        component.gameObject.AddComponent<PhotonView>().ViewID = viewId;
        return component;
    }

    /// <summary>
    /// The button is named after the method, so a command such as "1 Login" clicks it and runs that
    /// method.
    /// </summary>
    static void Wire(string method, Action action) => Add<Button>(method).onClick.AddListener(action);

    static Sprite Art(string path) => Resources.Load<Sprite>("Sprites/" + path);

    static void LoginScene()
    {
        // All fields are filled in here, before Engine.Frame calls Awake, so each script has its
        // references from its first callback on.
        var auth = Add<AuthManager>("AuthManager");
        auth.emailInputField = Add<InputField>("emailInputField");
        auth.passwordInputField = Add<InputField>("passwordInputField");
        auth.feedbackText = Add<Text>("feedbackText");
        Wire("Register", auth.Register);
        Wire("Login", auth.Login);
        Add<FirebaseInitializer>("FirebaseInitializer");
    }

    static void LobbyScene()
    {
        var lobby = Add<LobbyManager>("LobbyManager");
        lobby.usernameText = Add<Text>("usernameText");
        lobby.historyText = Add<Text>("historyText");
        lobby.changeUsernameButton = Add<Button>("changeUsernameButton");
        lobby.changeUsernameInput = Add<InputField>("changeUsernameInput");
        lobby.confirmChangeButton = Add<Button>("confirmChangeButton");
        lobby.logoutButton = Add<Button>("logoutButton");
        // The button is created first and then assigned to the PlayButton field of the new
        // PlayManager.
        Add<PlayManager>("PlayManager").PlayButton = Add<Button>("PlayButton");
    }

    static void LoadingScene()
    {
        var loading = Add<LoadingManager>("LoadingManager");
        loading.loadingText = Add<Text>("loadingText");
        loading.playerUsernameText = Add<Text>("playerUsernameText");
        loading.opponentUsernameText = Add<Text>("opponentUsernameText");
        Wire("CancelMatchmaking", loading.CancelMatchmaking);
    }

    static void GameScene()
    {
        // Each script that uses a PhotonView has a GameObject and a view of its own, with the same ids on both players.
        var timer = Viewed<CountDownTimer>("CountDownTimer", 1);
        var cards = Viewed<NumberCardController>("NumberCardController", 2);
        var selection = Viewed<CardSelectionHandler>("CardSelectionHandler", 3);
        var ui = Viewed<UIManager>("UIManager", 4);
        var panel = Viewed<UIPanelController>("UIPanelController", 5);
        var hearts = Viewed<HeartManager>("HeartManager", 6);
        // These three scripts use no PhotonView, so they get plain objects.
        var calculation = Add<CalculationScript>("CalculationScript");
        var hands = Add<HandValueCalculator>("HandValueCalculator");
        var deck = Add<PokerDeckInitializer>("PokerDeckInitializer");

        timer.phaseText = Add<Text>("phaseText");
        timer.countdownText = Add<Text>("countdownText");
        timer.calculationScript = calculation;
        timer.heartManager = hearts;
        timer.numberCardController = cards;
        timer.handValueCalculator = hands;

        // Range(6, 59) yields 6 through 64, so the list holds 59 sprites, and index i holds the
        // card of value i + 6. For example, index 0 is Number_Card/6.
        cards.cardSprites = Enumerable.Range(6, 59).Select(value => Art($"Number_Card/{value}")).ToList();
        cards.cardBack = Art("CardBack");
        cards.player1_Cards = Many<Image>("player1_Cards", 5);
        cards.player2_Cards = Many<Image>("player2_Cards", 5);
        // One Image object is shared here: the card controller and the UI manager both write to
        // the same opponent and player slots.
        cards.player1_NumberCard_Slot = new[] { ui.playerNumberCardSlot = Add<Image>("playerNumberCardSlot") };
        cards.player2_NumberCard_Slot = new[] { ui.opponentNumberCardSlot = Add<Image>("opponentNumberCardSlot") };
        // Both scripts hold the same array of five images, not two copies.
        cards.player_1_Poker_Card_Slot = panel.playerPokerCardSlots = Many<Image>("playerPokerCardSlots", 5);
        cards.player_2_Poker_Card_Slot = panel.opponentPokerCardSlots = Many<Image>("opponentPokerCardSlots", 5);
        ui.defaultCardSprite = panel.defaultCardSprite = Art("DefaultCard");
        ui.heartManager = panel.heartManager = hearts;

        selection.numberCardController = cards;
        selection.countdownTimer = timer;
        selection.uiPanelController = panel;
        selection.confirmButton = Add<Button>("confirmButton");
        selection.downButton = Add<Button>("downButton");
        selection.pickPokerButton = panel.pickPokerButton = Add<Button>("pickPokerButton");

        // A bare GameObject with no component, used only as the parent that shows or hides the
        // deck and the close and confirm buttons.
        panel.pickPokerPanel = new GameObject("pickPokerPanel");
        panel.pokerDeckContainer = deck.pokerDeckContainer = Add<GridLayoutGroup>("pokerDeckContainer", panel.pickPokerPanel);
        // Builds the 52 poker cards as Images named Suit_Rank, such as Heart_10, in suit then rank
        // order under the deck container. Each card gets the sprite of the same name.
        foreach (string suit in new[] { "Spade", "Heart", "Club", "Diamond" })
        {
            foreach (string rank in new[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" })
            {
                Add<Image>($"{suit}_{rank}", panel.pokerDeckContainer.gameObject).sprite = Art($"Poker_Card/{suit}_{rank}");
            }
        }
        panel.closeButton = Add<Button>("closeButton", panel.pickPokerPanel);
        panel.confirmPokerButton = Add<Button>("confirmPokerButton", panel.pickPokerPanel);
        panel.handValueCalculator = hands;

        hearts.fullHeart = Art("FullHeart");
        hearts.emptyHeart = Art("EmptyHeart");
        hearts.heartsSelf = Many<Image>("heartsSelf", 3);
        hearts.heartsOpponent = Many<Image>("heartsOpponent", 3);
        // Both rows of three hearts start with the full sprite.
        foreach (var heart in hearts.heartsSelf.Concat(hearts.heartsOpponent)) heart.sprite = hearts.fullHeart;
        hearts.Test_dmg = Add<Button>("Test_dmg");
        hearts.EndGamePanel = new GameObject("EndGamePanel");
        hearts.ResultText = Add<Text>("ResultText", hearts.EndGamePanel);
        hearts.LobbyButton = Add<Button>("LobbyButton", hearts.EndGamePanel);
        // Deactivated after its children are added, so ResultText and LobbyButton stay hidden. Use
        // refuses them as inactive until a script activates the panel.
        hearts.EndGamePanel.SetActive(false);

        calculation.numberCardController = cards;
        calculation.uiPanelController = panel;
        calculation.playerHealthController = hearts;
    }

    // A click on NAME's button, or TEXT typed into NAME's input field, refused as Unity would refuse it.
    static string Use(string name, string text)
    {
        // Takes the first object with that name in creation order, so when names are duplicated
        // only the earliest can be used.
        var target = Engine.Objects.FirstOrDefault(o => o.name == name);
        if (target == null) return $"There is no {name} in {Engine.Scene}.";
        if (!target.activeInHierarchy) return $"{name} is inactive.";
        if (text != null)
        {
            // Typing replaces the field's whole text; it is never appended.
            if (target.GetComponent<InputField>() is not InputField field) return $"{name} takes no typing.";
            field.text = text;
            return null;
        }
        if (target.GetComponent<Button>() is not Button button) return $"{name} is not a button.";
        if (!button.interactable) return $"{name} is not interactable.";
        // Going through Engine.Run logs an exception from a listener instead of passing it to the
        // host. It also queues the listener's async continuations for the main-thread drain in a
        // later frame.
        Engine.Run(button.onClick.Invoke);
        return null;
    }

    static string Show(int number)
    {
        // The screen starts with the player number and scene name, followed by one line per active
        // object in creation order.
        var screen = new StringBuilder($"[{number}] {Engine.Scene}");
        foreach (var shown in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            screen.Append($"\n  {shown.name}");
            if (shown.GetComponent<Text>() is Text label) screen.Append($" \"{label.text}\"");
            if (shown.GetComponent<InputField>() is InputField field) screen.Append($" [{field.text}]");
            if (shown.GetComponent<Image>() is Image image)
            {
                // A missing sprite prints as "<>".
                screen.Append($" <{image.sprite?.name}>");
                // An image counts as highlighted when it is tinted exactly yellow or when it has
                // an enabled Outline.
                if (image.color.Equals(Color.yellow) || shown.GetComponent<Outline>() is { enabled: true }) screen.Append(" highlighted");
            }
            if (shown.GetComponent<Button>() is Button button) screen.Append(button.interactable ? " (button)" : " (button, not interactable)");
        }
        return screen.ToString();
    }
}
