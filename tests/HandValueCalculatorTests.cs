/*
 * Checks HandValueCalculator against hands written as short card codes. Each hand must get its
 * rank, its main cards and its kickers in the expected order, and CompareTo must place the
 * stronger of two same-rank hands above the weaker. Ranks appear as numbers, so an ace shows as 1.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class HandValueCalculatorTests
{
    // "S2" is the two of spades, "HT" the ten of hearts; an ace is rank 1, as ParseCardValue gives it.
    static List<Card> Hand(string cards) =>
        cards.Split(' ').Select(c => new Card("A23456789TJQK".IndexOf(c[1]) + 1, (Card.Suit)"SHCD".IndexOf(c[0]))).ToList();

    /// <summary>
    /// Joins the card ranks with spaces, so each list is compared as text such as "9 9 4 4".
    /// </summary>
    static string Ranks(List<Card> cards) => string.Join(" ", cards.Select(c => c.Rank));

    /// <summary>
    /// The expected lists show the order the calculator must give: in a full house the three before
    /// the pair, kickers from high to low, and straights ascending, with the ace last in A-10-J-Q-K
    /// but first in A-2-3-4-5.
    /// </summary>
    [Theory]
    [InlineData("SK H7 C9 DJ S2", "HighCard", "13 11 9 7 2", "")]
    [InlineData("S4 H4 C9 DJ SK", "OnePair", "4 4", "13 11 9")]
    [InlineData("S4 H4 C9 D9 SK", "TwoPair", "9 9 4 4", "13")]
    [InlineData("S4 H4 C4 D9 SK", "ThreeOfAKind", "4 4 4", "13 9")]
    [InlineData("S7 H4 C5 D6 S3", "Straight", "3 4 5 6 7", "")]
    [InlineData("SA H2 C3 D4 S5", "Straight", "1 2 3 4 5", "")]
    [InlineData("HT CJ SQ DK HA", "Straight", "10 11 12 13 1", "")]
    [InlineData("S2 S7 S9 SJ SK", "Flush", "13 11 9 7 2", "")]
    [InlineData("S4 H9 C4 D9 S4", "FullHouse", "4 4 4", "9 9")]
    [InlineData("S4 H4 C4 D4 SK", "FourOfAKind", "4 4 4 4", "13")]
    [InlineData("H5 H6 H7 H8 H9", "StraightFlush", "5 6 7 8 9", "")]
    [InlineData("SK ST SQ SA SJ", "RoyalFlush", "1 10 11 12 13", "")]
    public void EvaluatesEachRankWithItsMainCardsAndKickers(string cards, string rank, string mainCards, string kickers)
    {
        var value = new HandValueCalculator().EvaluateHand(Hand(cards));

        Assert.Equal(rank, value.Rank.ToString());
        Assert.Equal(mainCards, Ranks(value.MainCards));
        Assert.Equal(kickers, Ranks(value.Kickers));
    }

    // Of two hands of one rank, the higher top card wins, and A-10-J-Q-K is the highest straight.
    [Theory]
    [InlineData("SK H7 C9 DJ S2", "SQ HJ C9 D8 S7")]
    [InlineData("S2 S7 S9 SJ SK", "H7 H8 H9 HJ HQ")]
    [InlineData("HT CJ SQ DK HA", "S9 HT CJ SQ DK")]
    public void TheStrongerHandOfTheSameRankWins(string stronger, string weaker)
    {
        var calculator = new HandValueCalculator();

        // A positive CompareTo result means the first hand is the stronger one.
        Assert.True(calculator.EvaluateHand(Hand(stronger)).CompareTo(calculator.EvaluateHand(Hand(weaker))) > 0);
    }
}
