/*
 * Classifies a list of cards into a poker hand category plus the cards that break ties, and
 * compares two such results. EvaluateHand copies the hand, sorts it ascending by Rank, and then
 * asks the Is… helpers from strongest to weakest, returning on the first match. The helpers read
 * fixed positions such as hand[0] and hand[4], so they depend on that ascending order. Ace is rank
 * 1, so the ten-to-ace straight is a special case in IsConsecutive and IsStraight.
 * HandValue.CompareTo orders results by category, then main cards, then kickers.
 */
#region Namespace

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

public class HandValueCalculator : MonoBehaviour
{

    /// <summary>
    /// 役の強さを表す列挙型
    /// </summary>
    public enum HandRank
    {
        /// <summary>
        /// HandValue.CompareTo compares these numeric values, so a larger value is a stronger
        /// category; for example FullHouse (6) beats Flush (5).
        /// </summary>
        HighCard = 0,
        OnePair = 1,
        TwoPair = 2,
        ThreeOfAKind = 3,
        Straight = 4,
        Flush = 5,
        FullHouse = 6,
        FourOfAKind = 7,
        StraightFlush = 8,
        RoyalFlush = 9
    }

    /// <summary>
    /// ハンドの役とカードを格納するクラス
    /// </summary>
    public class HandValue
    {
        public HandRank Rank { get; set; }
        /// <summary>
        /// Holds the matched cards for grouped hands, or the five cards that make up a straight or
        /// flush.
        /// </summary>
        public List<Card> MainCards { get; set; }  // メインカード
        /// <summary>
        /// Holds the cards that break ties after MainCards; this list is empty for straights,
        /// straight flushes and royal flushes.
        /// </summary>
        public List<Card> Kickers { get; set; }    // キッカー

        public HandValue(HandRank rank, List<Card> mainCards, List<Card> kickers)
        {
            Rank = rank;
            MainCards = mainCards;
            Kickers = kickers;
        }

        /// <summary>
        /// 役の強さを比較するためのメソッド
        /// </summary>
        public int CompareTo(HandValue other)
        {
            // 役の強さを比較
            if (Rank != other.Rank)
                return Rank.CompareTo(other.Rank);

            // メインカードを比較
            for (int i = 0; i < MainCards.Count; i++)
            {
                // Cards are compared position by position on their raw Rank numbers, so the order
                // in which each Is… helper stores its cards decides which card counts first.
                // other.MainCards must have at least as many entries as this list, or the indexer
                // throws.
                if (MainCards[i].Rank != other.MainCards[i].Rank)
                {
                    // Example: main cards 8,8,3,3 against 7,7,5,5 differ at index 0, and
                    // 8.CompareTo(7) is positive, so this hand ranks higher.
                    return MainCards[i].Rank.CompareTo(other.MainCards[i].Rank);
                }
            }

            // キッカーを比較
            for (int i = 0; i < Kickers.Count; i++)
            {
                // Kickers are reached only when the category and every main card tie;
                // other.Kickers must be at least as long as this list.
                if (Kickers[i].Rank != other.Kickers[i].Rank)
                {
                    return Kickers[i].Rank.CompareTo(other.Kickers[i].Rank);
                }
            }

            // Zero means the two hands tie on every compared card.
            return 0;
        }
    }

    /// <summary>
    /// 渡された手札を評価し、その役とカードの情報を返すメソッド
    /// </summary>
    public HandValue EvaluateHand(List<Card> hand)
    {
        // Sorting a copy leaves the caller's list in its original order.
        Card[] sortedHands = hand.ToArray();

        // IsConsecutive and IsStraight need this ascending order, because they test hand[0] and
        // hand[1] for the ace-high layout 1,10,11,12,13.
        Array.Sort(sortedHands, (x, y) => x.Rank.CompareTo(y.Rank));

        List<Card> sortedList = sortedHands.ToList();

        // Every same-suit hand returns inside this block, so the four-of-a-kind and full-house
        // checks below run only for hands with mixed suits.
        if (IsSameSuit(sortedList))
        {
            // Royal flush is tried before straight flush, because IsStraightFlush would also
            // accept 1,10,11,12,13.
            if (IsRoyalFlush(sortedList, out List<Card> royalMainCards))
                return new HandValue(HandRank.RoyalFlush, royalMainCards, new List<Card>());

            if (IsStraightFlush(sortedList, out List<Card> straightFlushMainCards))
                return new HandValue(HandRank.StraightFlush, straightFlushMainCards, new List<Card>());

            // The five highest cards become the main cards and any cards beyond five become
            // kickers; a five-card hand gets an empty kicker list.
            return new HandValue(HandRank.Flush, sortedList.OrderByDescending(c => c.Rank).Take(5).ToList(), sortedList.OrderByDescending(c => c.Rank).Skip(5).ToList());

        }

        // The checks run strongest first and the first success returns, so a hand holding a triple
        // and a pair is reported by IsFullHouse before IsThreeOfAKind sees it.
        if (IsFourOfAKind(sortedList, out List<Card> fourMainCards, out List<Card> kickers))
            return new HandValue(HandRank.FourOfAKind, fourMainCards, kickers);

        if (IsFullHouse(sortedList, out List<Card> fullHouseMainCards, out List<Card> fullHouseKickers))
            return new HandValue(HandRank.FullHouse, fullHouseMainCards, fullHouseKickers);

        if (IsStraight(sortedList, out List<Card> straightMainCards))
            return new HandValue(HandRank.Straight, straightMainCards, new List<Card>());

        if (IsThreeOfAKind(sortedList, out List<Card> threeMainCards, out List<Card> threeKickers))
            return new HandValue(HandRank.ThreeOfAKind, threeMainCards, threeKickers);

        // Two pair is tested before one pair; IsOnePair would reject such a hand anyway, because
        // it needs exactly two paired cards.
        if (IsTwoPair(sortedList, out List<Card> twoPairCards, out List<Card> twoPairKickers))
            return new HandValue(HandRank.TwoPair, twoPairCards, twoPairKickers);

        if (IsOnePair(sortedList, out List<Card> onePairCards, out List<Card> onePairKickers))
            return new HandValue(HandRank.OnePair, onePairCards, onePairKickers);

        // When no pattern matches, the cards are ordered highest first, and the top five decide
        // ties.
        return new HandValue(HandRank.HighCard, sortedList.OrderByDescending(c => c.Rank).Take(5).ToList(), sortedList.OrderByDescending(c => c.Rank).Skip(5).ToList());

    }


    /// <summary>
    /// 手札がロイヤルフラッシュであるかを判定するメソッド
    /// </summary>
    private bool IsRoyalFlush(List<Card> hand, out List<Card> mainCards)
    {
        // ロイヤルフラッシュかどうかを判定
        mainCards = hand.Where(c => new[] { 1, 13, 12, 11, 10 }.Contains(c.Rank)).ToList();

        // Example: sorted ranks 1,10,11,12,13 all fall in the set, which gives five main cards in
        // that ascending order.
        return IsSameSuit(hand) && mainCards.Count == 5;

    }

    /// <summary>
    /// 手札がストレートフラッシュであるかを判定するメソッド
    /// </summary>
    private bool IsStraightFlush(List<Card> hand, out List<Card> mainCards)
    {
        // IsStraight runs first and fills mainCards even when the suit test then fails; the caller
        // reads mainCards only when the result is true.
        return IsStraight(hand,out mainCards) && IsSameSuit(hand);
    }

    /// <summary>
    /// 手札がフォーカードであるかを判定するメソッド
    /// </summary>
    private bool IsFourOfAKind(List<Card> hand, out List<Card> mainCards, out List<Card> kickers)
    {
        // Only a rank that occurs exactly four times counts.
        var fourOfAKindGroups = hand.GroupBy(c => c.Rank)
                                    .Where(g => g.Count() == 4)
                                    .ToList();

        if (fourOfAKindGroups.Count == 1)
        {
            mainCards = fourOfAKindGroups.First().ToList();  // フォーカードのメインカードを格納
            // Except removes the four grouped cards, and the highest remaining card is the single
            // kicker; in a five-card hand it is the only card left.
            kickers = hand.Except(mainCards).OrderByDescending(c => c.Rank).Take(1).ToList();  // キッカーは1枚
            return true;
        }

        mainCards = null;
        kickers = null;
        return false;
    }

    /// <summary>
    /// 手札がフルハウスであるかを判定するメソッド
    /// </summary>
    private bool IsFullHouse(List<Card> hand, out List<Card> mainCards, out List<Card> kickers)
    {
        // The groups are flattened, so Count == 3 below means exactly one rank appears three
        // times, and pairGroups.Count >= 2 means at least one rank appears twice.
        var threeOfAKindGroups = hand.GroupBy(c => c.Rank)
                                    .Where(g => g.Count() == 3)
                                    .SelectMany(g => g)  // メインカード
                                    .ToList();

        var pairGroups = hand.GroupBy(c => c.Rank)
                            .Where(g => g.Count() == 2)
                            .SelectMany(g => g)  // キッカー
                            .ToList();

        if (threeOfAKindGroups.Count == 3 && pairGroups.Count >= 2)
        {
            mainCards = threeOfAKindGroups;  // スリーカードのメインカード
            // GroupBy keeps the order in which ranks first appear, so on the ascending list the
            // first two cards belong to the lowest pair.
            kickers = pairGroups.Take(2).ToList();  // ペアはキッカーとして格納
            return true;
        }

        mainCards = null;
        kickers = null;
        return false;
    }


    /// <summary>
    /// 手札がストレートであるかを判定するメソッド
    /// </summary>
    private bool IsStraight(List<Card> hand, out List<Card> mainCards)
    {
        // IsConsecutive checks the whole list, so every card has to continue the run, not just
        // five of them.
        if (IsConsecutive(hand))
        {
            // ストレートのカードはメインカード。A-10-J-Q-Kのエースは最上位なので末尾に置く
            mainCards = hand[0].Rank == 1 && hand[1].Rank == 10 ? hand.Skip(1).Append(hand[0]).ToList() : hand.Take(5).ToList();
            return true;
        }

        mainCards = null;
        return false;
    }

    /// <summary>
    /// 手札がスリーカードであるかを判定するメソッド
    /// </summary>
    private bool IsThreeOfAKind(List<Card> hand, out List<Card> mainCards, out List<Card> kickers)
    {
        var threeOfAKindGroups = hand.GroupBy(c => c.Rank)
                                    .Where(g => g.Count() == 3)
                                    .ToList();

        // Exactly one triple is required, and the two highest other cards become the kickers.
        if (threeOfAKindGroups.Count == 1)
        {
            mainCards = threeOfAKindGroups.First().ToList();
            kickers = hand.Except(mainCards).OrderByDescending(c => c.Rank).Take(2).ToList();
            return true;
        }

        mainCards = null;
        kickers = null;
        return false;
    }

    /// <summary>
    /// 手札がツーペアであるかを判定するメソッド
    /// </summary>
    private bool IsTwoPair(List<Card> hand, out List<Card> mainCards, out List<Card> kickers)
    {
        // Pairs are sorted by rank, highest first, before the top two are flattened, so the main
        // cards start with the higher pair. Example: ranks 3,3,8,8,13 give main cards 8,8,3,3 and
        // kicker 13.
        var pairs = hand.GroupBy(c => c.Rank)
                        .Where(g => g.Count() == 2)
                        .OrderByDescending(g => g.Key)
                        .Take(2)
                        .SelectMany(g => g)
                        .ToList();

        if (pairs.Count == 4)  // ツーペアの場合、4枚のカードがある
        {
            mainCards = pairs;
            kickers = hand.Except(mainCards).OrderByDescending(c => c.Rank).Take(1).ToList();
            return true;
        }

        mainCards = null;
        kickers = null;
        return false;
    }

    /// <summary>
    /// 手札がワンペアであるかを判定するメソッド
    /// </summary>
    private bool IsOnePair(List<Card> hand, out List<Card> mainCards, out List<Card> kickers)
    {
        var pairs = hand.GroupBy(c => c.Rank)
                        .Where(g => g.Count() == 2)
                        .SelectMany(g => g)
                        .ToList();

        if (pairs.Count == 2)  // ワンペアの場合、2枚のカードがある
        {
            mainCards = pairs;
            // The three highest unpaired cards become the kickers, highest first.
            kickers = hand.Except(mainCards).OrderByDescending(c => c.Rank).Take(3).ToList();
            return true;
        }

        mainCards = null;
        kickers = null;
        return false;
    }

    private bool IsSameSuit(List<Card> hand)
    {
        // Each card is compared with the suit of the first card; an empty list returns true,
        // because All never runs the lambda.
        return hand.All(c => c.CardSuit == hand[0].CardSuit);
    }

    private bool IsConsecutive(List<Card> hand)
    {
        // エースが1なので、A-10-J-Q-Kは1, 10, 11, 12, 13と並ぶ特別な条件
        if (hand[0].Rank == 1 && hand[1].Rank == 10 && hand[2].Rank == 11 && hand[3].Rank == 12 && hand[4].Rank == 13)
        {
            return true;
        }

        // 通常の連続チェック
        for (int i = 0; i < hand.Count - 1; i++)
        {
            // Each card must be exactly one rank above the card before it, so a gap or a repeated
            // rank fails. Example: 3,4,5,6,7 passes, while 3,4,4,5,6 fails at index 1.
            if (hand[i].Rank + 1 != hand[i + 1].Rank)
            {
                return false;
            }
        }
        return true;
    }
}
