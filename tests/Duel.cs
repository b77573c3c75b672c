using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

// Drives the start example's host as two players would, and reads their screens and logs.
class Duel
{
    static readonly string[] Suits = { "Spade", "Heart", "Club", "Diamond" };
    static readonly string[] Faces = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
    public readonly Match Match = new(7);
    public readonly StringBuilder Log = new();

    public string Run(params string[] lines)
    {
        string printed = string.Concat(lines.Select(Match.Run));
        Log.Append(printed);
        return printed;
    }

    public string Show(int player) => Match.Run($"{player} show");

    // What the player's screen shows after the object's name, or null when the object is not shown.
    public string Shown(int player, string name)
    {
        var line = Regex.Match(Show(player), $@"^  {Regex.Escape(name)}( .*)?$", RegexOptions.Multiline);
        return line.Success ? line.Groups[1].Value.Trim() : null;
    }

    public string Text(int player, string name) => Regex.Match(Shown(player, name) ?? "", "^\"([^\"]*)").Groups[1].Value;

    public string Sprite(int player, string name) => Regex.Match(Shown(player, name) ?? "", "<(.*)>").Groups[1].Value;

    public string Scene(int player) => Show(player).Split('\n')[0];

    public int Hearts(int player, string side) => Enumerable.Range(0, 3).Count(i => Sprite(player, $"{side}[{i}]") == "FullHeart");

    public string[] Sprites(int player, string slots) => Enumerable.Range(0, 5).Select(i => Sprite(player, $"{slots}[{i}]")).ToArray();

    public void SignIn(int player, string email, string password = "secret", string button = "Register") =>
        Run($"{player} emailInputField {email}", $"{player} passwordInputField {password}", $"{player} {button}", "wait 0.2");

    // Both players registered and matched, player 1 the master, both a moment into GameScene's Check_Card.
    public static Duel Game()
    {
        var duel = new Duel();
        duel.SignIn(1, "one@example.com");
        duel.SignIn(2, "two@example.com");
        duel.Run("1 PlayButton", "wait 1", "2 PlayButton", "wait 0.5");
        return duel;
    }

    // Runs until both players show the phase, and one frame more for the buttons to follow it.
    public void Until(string phase)
    {
        for (int tick = 0; tick < 800 && !(Text(1, "phaseText") == phase && Text(2, "phaseText") == phase); tick++) Run("wait 0.1");
        Run("wait 0.1");
    }

    public void PlayNumber(int player, int index) => Run($"{player} player1_Cards[{index}]", $"{player} confirmButton");

    public void PlayPoker(int player, string[] cards) =>
        Run(cards.Select(c => $"{player} {c}").Prepend($"{player} pickPokerButton").Append($"{player} confirmPokerButton").ToArray());

    // Five poker cards whose ranks (an ace is 1) add up to total, with a rank pattern that passes accept; the
    // copies of a rank take the suits in the order Spade, Heart, Club, Diamond.
    public static string[] Poker(int total, Func<int[], bool> accept, Func<string[], bool> acceptCards = null)
    {
        var ranks = Enumerable.Range(1, 13).ToArray();
        var hands = from a in ranks from b in ranks where b >= a from c in ranks where c >= b from d in ranks where d >= c
                    from e in ranks where e >= d && a + b + c + d + e == total && a != e select new[] { a, b, c, d, e };
        return hands.Where(accept)
            .Select(h => h.Select((r, i) => $"{Suits[h.Take(i).Count(x => x == r)]}_{Faces[r - 1]}").ToArray())
            .First(cards => acceptCards == null || acceptCards(cards));
    }

    public static bool FourOfAKind(int[] ranks) => ranks.GroupBy(r => r).Any(g => g.Count() == 4);

    public static bool OnePair(int[] ranks) => ranks.Distinct().Count() == 4;
}
