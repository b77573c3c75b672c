/*
 * Checks matchmaking and whole games end to end: the move to the loading scene, creating and
 * joining a room, cancelling, the master's deal, hearts lost and the end result, and a second game
 * after the first. Most tests start from Duel.Game, with both players registered and matched and
 * player 1 as master. They then drive the clients with button presses and waits and read the
 * screens and the shared log. Waits are in game seconds, and the short extra waits let messages
 * between the clients arrive before a screen is read.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class MatchTests
{
    [Fact]
    public void PlayOpensTheLoadingScene()
    {
        var duel = new Duel();
        duel.SignIn(1, "one@example.com");

        duel.Run("1 PlayButton", "wait 0.1");

        Assert.Equal("[1] LoadingScene", duel.Scene(1));
    }

    [Fact]
    public void TheFirstPlayerWaitsInANewRoom_TheSecondJoins_BothSeeBothNamesAndLoadTheGame()
    {
        var duel = new Duel();
        duel.SignIn(1, "one@example.com");
        duel.SignIn(2, "two@example.com");
        string userId = duel.Text(1, "usernameText");
        // Player 2 renames itself Bob before player 1 plays, so player 1, which has no name set,
        // goes by its user id and waits alone.
        duel.Run("2 changeUsernameButton", "2 changeUsernameInput Bob", "2 confirmChangeButton", "1 PlayButton", "wait 1");
        Assert.Contains($"[1] {userId} joined Room", duel.Log.ToString());
        Assert.Equal(userId, duel.Text(1, "playerUsernameText"));
        Assert.Equal("Waiting for opponent...", duel.Text(1, "opponentUsernameText"));

        // Once player 2 joins, each screen shows its own name as player and the other's as
        // opponent, and GameScene follows a moment later on both.
        duel.Run("2 PlayButton", "wait 0.3");

        Assert.Equal((userId, "Bob"), (duel.Text(1, "playerUsernameText"), duel.Text(1, "opponentUsernameText")));
        Assert.Equal(("Bob", userId), (duel.Text(2, "playerUsernameText"), duel.Text(2, "opponentUsernameText")));
        duel.Run("wait 0.1");
        Assert.Equal("[1] GameScene", duel.Scene(1));
        Assert.Equal("[2] GameScene", duel.Scene(2));
    }

    [Fact]
    public void CancelReturnsToTheLobby_AndPlayThenFindsAMatch()
    {
        var duel = new Duel();
        duel.SignIn(1, "one@example.com");
        duel.SignIn(2, "two@example.com");
        // Cancelling after waiting alone in a room takes player 1 back to the lobby, and a fresh
        // Play from there still pairs it with player 2.
        duel.Run("1 PlayButton", "wait 1", "1 CancelMatchmaking", "wait 0.3");
        Assert.Equal("[1] LobbyScene", duel.Scene(1));

        duel.Run("1 PlayButton", "wait 1", "2 PlayButton", "wait 1");

        Assert.Equal("[1] GameScene", duel.Scene(1));
        Assert.Equal("[2] GameScene", duel.Scene(2));
    }

    [Fact]
    public void TheMasterDealsTenDifferentNumbers_EachPlayerSeesItsOwnFaceUpAndTheOthersAsBacks()
    {
        var duel = Duel.Game();
        // Player 1, the master, logs both dealt hands as "Player 1 Cards:" and "Player 2 Cards:"
        // followed by the values, and these lines are parsed into one array of five values per
        // player.
        var dealt = new[] { 1, 2 }.Select(p => Regex.Match(duel.Log.ToString(), $@"\[1\] Player {p} Cards: (.*)").Groups[1].Value.Split(' ').Select(int.Parse).ToArray()).ToArray();
        var all = dealt[0].Concat(dealt[1]).ToArray();

        Assert.Equal(10, all.Distinct().Count());
        Assert.All(all, value => Assert.InRange(value, 6, 64));
        Assert.InRange(all.Sum(), 106, 364);
        Assert.Contains($"[1] Total: {all.Sum()}", duel.Log.ToString());
        foreach (int player in new[] { 1, 2 })
        {
            // Each player's own card sprites are named by their values and follow the master's log
            // in dealt order, while all five of the opponent's cards show as backs.
            Assert.Equal(dealt[player - 1].Select(v => $"{v}"), duel.Sprites(player, "player1_Cards"));
            Assert.All(duel.Sprites(player, "player2_Cards"), sprite => Assert.Equal("CardBack", sprite));
        }
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void EachLostHeartShowsOnBothScreens_AtNoneTheEndPanelKeepsTheResultAndTheRecordsGrowOnce(int loser)
    {
        var duel = Duel.Game();
        // 3 - loser picks the other player: a loser of 1 gives a winner of 2, and a loser of 2
        // gives 1.
        int winner = 3 - loser;
        // Each Test_dmg press takes one heart from the player who presses it, and the two hearts
        // left show both on that player's own row and on the other player's opponent row.
        duel.Run($"{loser} Test_dmg", "wait 0.2");
        Assert.Equal((2, 2), (duel.Hearts(loser, "heartsSelf"), duel.Hearts(winner, "heartsOpponent")));
        Assert.Null(duel.Shown(winner, "ResultText"));

        duel.Run($"{loser} Test_dmg", $"{loser} Test_dmg", "wait 0.3");

        Assert.Equal((0, 0), (duel.Hearts(loser, "heartsSelf"), duel.Hearts(winner, "heartsOpponent")));
        Assert.Equal("You Lose!!!", duel.Text(loser, "ResultText"));
        Assert.Equal("You Win!!!", duel.Text(winner, "ResultText"));
        // Seventy more seconds leave both results in place and the winner's three hearts
        // untouched.
        duel.Run("wait 70");
        Assert.Equal(("You Lose!!!", "You Win!!!"), (duel.Text(loser, "ResultText"), duel.Text(winner, "ResultText")));
        Assert.Equal(3, duel.Hearts(winner, "heartsSelf"));
        // After both players go back to the lobby, the records show the game counted once for each
        // player.
        duel.Run("1 LobbyButton", "2 LobbyButton", "wait 0.2");
        Assert.Contains("historyText \"Wins: 0\nLosses: 1\"", duel.Show(loser));
        Assert.Contains("historyText \"Wins: 1\nLosses: 0\"", duel.Show(winner));
    }

    [Fact]
    public void AfterAGameTheFirstBackWaitsInANewRoom_ThenBothPlayAgain_AndAnEmptySlotRepeatsPickCardOnBoth()
    {
        var duel = Duel.Game();
        duel.Until("Pick_Card");
        duel.PlayNumber(1, 0);
        duel.PlayNumber(2, 0);
        // Player 2 loses all three hearts in the first game, and player 1 goes back to the lobby
        // alone while player 2 still sees its result.
        duel.Run("2 Test_dmg", "2 Test_dmg", "2 Test_dmg", "wait 0.3", "1 LobbyButton", "wait 0.3");

        duel.Run("1 PlayButton", "wait 1");
        Assert.Equal("Waiting for opponent...", duel.Text(1, "opponentUsernameText"));
        Assert.Equal("You Lose!!!", duel.Text(2, "ResultText"));
        duel.Run("2 LobbyButton", "wait 0.3", "2 PlayButton", "wait 1");

        // Player 1's join lines give the room of each game. The two rooms differ, and player 1
        // deals as master in both games.
        var rooms = Regex.Matches(duel.Log.ToString(), @"\[1\] \w+ joined (Room\d+)\n").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(2, rooms.Length);
        Assert.NotEqual(rooms[0], rooms[1]);
        Assert.Equal(2, Regex.Matches(duel.Log.ToString(), @"\[1\] Player 1 Cards: ").Count);
        duel.Until("Pick_Card");
        // In the second game only player 1 fills its slot. After the 15-second Pick_Card both
        // players are in Pick_Card again, and player 2 has lost a heart.
        duel.PlayNumber(1, 0);
        duel.Run("wait 15.5");
        Assert.Equal(("Pick_Card", "Pick_Card"), (duel.Text(1, "phaseText"), duel.Text(2, "phaseText")));
        Assert.Equal((3, 2), (duel.Hearts(1, "heartsSelf"), duel.Hearts(2, "heartsSelf")));
        duel.PlayNumber(2, 0);
        duel.Until("Check_Number");
        duel.Run("wait 0.2");
        // Once Check_Number has begun, each player's opponent slot shows the number the other
        // player placed.
        Assert.Equal((duel.Sprite(2, "playerNumberCardSlot"), duel.Sprite(1, "playerNumberCardSlot")), (duel.Sprite(1, "opponentNumberCardSlot"), duel.Sprite(2, "opponentNumberCardSlot")));
        Assert.DoesNotContain("Exception", duel.Log.ToString());
    }
}
