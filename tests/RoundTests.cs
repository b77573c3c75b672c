/*
 * Checks the round cycle from both clients: the phases and their lengths, the rules for picking
 * number and poker cards, the exchange of cards between the players, and the hearts lost in
 * Settlement or for an empty slot. Each test starts from Duel.Game, waits for a phase with
 * Duel.Until, then plays through PlayNumber and PlayPoker. PlayRound packs a full round for both
 * players into one call. It keeps a set of the poker cards used so far, so later rounds can avoid
 * or reuse them on purpose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

public class RoundTests
{
    [Fact]
    public void PhasesFollowInTurnWithTheirDurations_AnEmptyPickSlotCostsThatPlayerAHeartAndRepeats()
    {
        var duel = Duel.Game();
        var phases = new[] { new List<(string name, int ticks)>(), new List<(string name, int ticks)>() };
        var last = new float[2];
        var hearts = new List<(int, int)>();
        // The loop steps 0.1 seconds at a time until each player has seen nine phases, with a cap
        // on player 1's total ticks so that a stalled cycle still ends the loop.
        while (phases.Any(seen => seen.Count < 9) && phases[0].Sum(p => p.ticks) < 1200)
        {
            duel.Run("wait 0.1");
            for (int player = 1; player <= 2; player++)
            {
                var seen = phases[player - 1];
                string phase = duel.Text(player, "phaseText");
                // The countdown is parsed with the invariant culture, so its decimal point reads
                // the same on any machine.
                float time = float.Parse(duel.Text(player, "countdownText"), CultureInfo.InvariantCulture);
                // A phase starts when its name changes, or is repeated when its countdown starts again.
                if (seen.Count == 0 || seen[^1].name != phase || (time > last[player - 1] + 1 && seen[^1].ticks > 5))
                {
                    // A rise of more than a second counts as a repeat only after more than five
                    // ticks in the phase. Each new entry starts at zero ticks and is counted up
                    // just below.
                    seen.Add((phase, 0));
                    // Player 1 samples both players' hearts at the start of Check_Number and
                    // Settlement, just after an empty pick slot would have cost a heart.
                    if (player == 1 && phase is "Check_Number" or "Settlement") hearts.Add((duel.Hearts(1, "heartsSelf"), duel.Hearts(2, "heartsSelf")));
                }
                seen[^1] = (phase, seen[^1].ticks + 1);
                // A frame into the phase, player 2 fills its number slot in the first Pick_Card and player 1, the
                // master, only in the repeat; the other way round for the poker slots.
                int picks = seen.Count(p => p.name == phase);
                if (seen[^1].ticks == 2 && phase == "Pick_Card" && picks == 3 - player) duel.PlayNumber(player, 0);
                // The poker totals of 30 for player 1 and 40 for player 2 need not match their
                // number cards, because only the heart counts taken before Settlement are checked.
                if (seen[^1].ticks == 2 && phase == "Pick_Poker" && picks == player) duel.PlayPoker(player, Duel.Poker(20 + player * 10, Duel.FourOfAKind));
                last[player - 1] = time;
            }
        }

        foreach (var seen in phases)
        {
            Assert.Equal("Check_Card Pick_Card Pick_Card Check_Number Pick_Poker Pick_Poker Settlement Change Check_Card", string.Join(" ", seen.Select(p => p.name)));
            // The first Check_Card began before the loop and the last one is cut off, so seven
            // lengths are checked: Pick_Card 15 twice, Check_Number 10, Pick_Poker 20 twice,
            // Settlement 10 and Change 1. Each length is the tick count times Match.Step, rounded.
            Assert.Equal(new[] { 15, 15, 10, 20, 20, 10, 1 }, seen.Skip(1).Take(7).Select(p => (int)Math.Round(p.ticks * Match.Step)));
        }
        // Player 1 lost a heart for its empty number slot before Check_Number, giving (2, 3).
        // Player 2 lost one for its empty poker slots before Settlement, giving (2, 2).
        Assert.Equal(new[] { (2, 3), (2, 2) }, hearts);
        // Only the master starts a phase, so its countdown is never restarted from the other client.
        Assert.DoesNotContain("[1] 开始", duel.Log.ToString());
    }

    [Fact]
    public void ANumberCardIsPickedOnlyInPickCardAndNotTwice_ConfirmPlacesIt_DownTakesItBack()
    {
        var duel = Duel.Game();
        string card = duel.Sprite(1, "player1_Cards[1]");
        // A click before Pick_Card neither highlights the card nor enables confirm.
        duel.Run("1 player1_Cards[1]");
        Assert.DoesNotContain("highlighted", duel.Shown(1, "player1_Cards[1]"));
        Assert.Contains("not interactable", duel.Shown(1, "confirmButton"));

        duel.Until("Pick_Card");
        // Picking a second card moves the highlight from the first card to it.
        duel.Run("1 player1_Cards[0]", "1 player1_Cards[1]");
        Assert.DoesNotContain("highlighted", duel.Shown(1, "player1_Cards[0]"));
        Assert.Contains("highlighted", duel.Shown(1, "player1_Cards[1]"));

        // Confirm puts the card in the slot and leaves a back in the hand. Clicking that back logs
        // a refusal and highlights nothing.
        duel.Run("1 confirmButton");
        Assert.Equal((card, "CardBack"), (duel.Sprite(1, "playerNumberCardSlot"), duel.Sprite(1, "player1_Cards[1]")));
        Assert.DoesNotContain("highlighted", duel.Shown(1, "player1_Cards[1]"));
        Assert.Contains("[1] 不能选择已使用的牌。", duel.Run("1 player1_Cards[1]"));
        Assert.DoesNotContain("highlighted", duel.Shown(1, "player1_Cards[1]"));

        // downButton returns the card from the slot to its place in the hand.
        duel.Run("1 downButton");
        Assert.Equal(("DefaultCard", card), (duel.Sprite(1, "playerNumberCardSlot"), duel.Sprite(1, "player1_Cards[1]")));
    }

    [Fact]
    public void ThePokerPanelOpensInPickPoker_ASixthCardIsRefused_ConfirmNeedsFiveAndLogsTheHand()
    {
        var duel = Duel.Game();
        Assert.Contains("not interactable", duel.Shown(2, "pickPokerButton"));
        duel.Until("Pick_Card");
        duel.PlayNumber(1, 0);
        duel.PlayNumber(2, 0);
        duel.Until("Pick_Poker");

        // Five cards fill the selection. A sixth is refused and stays unhighlighted, and clicking
        // Heart_K again deselects it.
        duel.Run("2 pickPokerButton", "2 Spade_2", "2 Spade_3", "2 Spade_4", "2 Spade_5", "2 Heart_K");
        Assert.Contains("[2] 最多只能选择5张扑克牌。", duel.Run("2 Club_9"));
        Assert.DoesNotContain("highlighted", duel.Shown(2, "Club_9"));
        Assert.Contains("highlighted", duel.Shown(2, "Heart_K"));
        duel.Run("2 Heart_K");
        // Confirming with only four cards is refused, and the panel stays open.
        Assert.Contains("[2] 需要选择5张扑克牌。", duel.Run("2 confirmPokerButton"));
        Assert.NotNull(duel.Shown(2, "pokerDeckContainer"));

        // Spade 2 to 6 is a straight flush whose ranks add up to 2 + 3 + 4 + 5 + 6 = 20.
        // Confirming fills the slots in pick order and closes the panel.
        string printed = duel.Run("2 Spade_6", "2 confirmPokerButton");

        Assert.Contains("[2] Hand Rank: StraightFlush", printed);
        Assert.Contains("[2] Total Hand Value: 20", printed);
        Assert.Equal(new[] { "Spade_2", "Spade_3", "Spade_4", "Spade_5", "Spade_6" }, duel.Sprites(2, "playerPokerCardSlots"));
        Assert.Null(duel.Shown(2, "pokerDeckContainer"));
    }

    [Fact]
    public void AfterEachPickPhaseEachPlayerSeesTheOthersCards()
    {
        var duel = Duel.Game();
        duel.Until("Pick_Card");
        duel.PlayNumber(1, 0);
        duel.PlayNumber(2, 3);
        var numbers = new[] { duel.Sprite(1, "playerNumberCardSlot"), duel.Sprite(2, "playerNumberCardSlot") };
        duel.Until("Check_Number");
        duel.Run("wait 0.2");
        Assert.Equal((numbers[1], numbers[0]), (duel.Sprite(1, "opponentNumberCardSlot"), duel.Sprite(2, "opponentNumberCardSlot")));

        duel.Until("Pick_Poker");
        // The first hands Poker finds are A, A, 2, 3, K, dealt as Spade_A, Heart_A, Spade_2,
        // Spade_3, Spade_K (one pair for 20), and 2, 7, 7, 7, 7, dealt as Spade_2, Spade_7,
        // Heart_7, Club_7, Diamond_7 (four of a kind for 30).
        var hands = new[] { Duel.Poker(20, Duel.OnePair), Duel.Poker(30, Duel.FourOfAKind) };
        duel.PlayPoker(1, hands[0]);
        duel.PlayPoker(2, hands[1]);
        duel.Until("Settlement");
        duel.Run("wait 0.2");

        Assert.Equal(hands[1], duel.Sprites(1, "opponentPokerCardSlots"));
        Assert.Equal(hands[0], duel.Sprites(2, "opponentPokerCardSlots"));
    }

    [Fact]
    public void SettlementCostsAHeartForAWrongTotalOrTheWeakerHand_AndForAReusedCardOnlyToItsPlayer_ChangeClearsTheSlots()
    {
        var duel = Duel.Game();
        var used = new HashSet<string>();
        // In round one both totals are right and no card repeats, so only player 2's weaker one
        // pair costs a heart. After Change the slots are empty again, and player 2's used number
        // card stays a back in its hand.
        var round1 = PlayRound(duel, used, (1, Duel.FourOfAKind, null), (2, Duel.OnePair, null));
        Assert.Contains("[2] 对手的牌更强，玩家受到伤害。", duel.Log.ToString());
        Assert.Equal((3, 2), (duel.Hearts(1, "heartsSelf"), duel.Hearts(2, "heartsSelf")));
        Assert.All(duel.Sprites(1, "playerPokerCardSlots").Concat(duel.Sprites(2, "opponentPokerCardSlots")), s => Assert.Equal("DefaultCard", s));
        Assert.Equal(("DefaultCard", "CardBack"), (duel.Sprite(2, "playerNumberCardSlot"), duel.Sprite(2, $"player1_Cards[{round1[1]}]")));

        // In round two player 1's poker total is one more than its number card, and player 2
        // reuses a card from round one. Each of them loses one heart.
        PlayRound(duel, used, (1, Duel.FourOfAKind, 1), (2, Duel.OnePair, 0));

        Assert.Contains("[1] Player lost a life because the poker card total did not match the number card value.", duel.Log.ToString());
        Assert.Contains("[2] 发现重复卡牌: ", duel.Log.ToString());
        Assert.Equal((2, 1), (duel.Hearts(1, "heartsSelf"), duel.Hearts(2, "heartsSelf")));

        // In round three player 1 reuses a card and player 2 holds the stronger hand, so only
        // player 1 loses a heart.
        PlayRound(duel, used, (1, Duel.OnePair, 0), (2, Duel.FourOfAKind, null));

        Assert.Contains("[2] 玩家的牌更强，没有受到伤害。", duel.Log.ToString());
        Assert.Equal((1, 1), (duel.Hearts(1, "heartsSelf"), duel.Hearts(2, "heartsSelf")));
    }

    [Fact]
    public void InALaterRoundAnEmptySlotCostsThatPlayerAHeartAndRepeatsThePickPhaseOnBoth()
    {
        var duel = Duel.Game();
        var played = PlayRound(duel, new HashSet<string>(), (1, Duel.OnePair, null), (2, Duel.FourOfAKind, null));
        duel.Until("Pick_Card");
        // (played + 1) % 5 takes the hand position after last round's card, wrapping 4 to 0, so
        // the card already used is not picked again.
        duel.PlayNumber(1, (played[0] + 1) % 5);

        // Player 2 leaves its slot empty through the 15-second Pick_Card, so both players see the
        // phase again. Player 2 drops to two hearts, level with player 1 after round one.
        duel.Run("wait 15.5");

        Assert.Equal(("Pick_Card", "Pick_Card"), (duel.Text(1, "phaseText"), duel.Text(2, "phaseText")));
        Assert.Equal((2, 2), (duel.Hearts(1, "heartsSelf"), duel.Hearts(2, "heartsSelf")));
        duel.PlayNumber(2, (played[1] + 1) % 5);
        duel.Until("Pick_Poker");
        duel.PlayPoker(1, Duel.Poker(20, Duel.OnePair));

        // In the same way, player 2 skips the 20-second Pick_Poker and loses another heart while
        // that phase repeats.
        duel.Run("wait 20.5");

        Assert.Equal(("Pick_Poker", "Pick_Poker"), (duel.Text(1, "phaseText"), duel.Text(2, "phaseText")));
        Assert.Equal((2, 1), (duel.Hearts(1, "heartsSelf"), duel.Hearts(2, "heartsSelf")));
    }

    // Each player plays a number card from 16 to 49 and poker cards of the pattern that add up to it: off by
    // `wrong`, and with `wrong` 0 reusing a card of `used`, else none. Returns the hand positions played.
    static int[] PlayRound(Duel duel, HashSet<string> used, params (int player, Func<int[], bool> pattern, int? wrong)[] plays)
    {
        duel.Until("Pick_Card");
        // For each play this takes the first hand position whose card shows a value from 16 to 49.
        // First throws if the hand holds no such card.
        var played = plays.Select(p => Enumerable.Range(0, 5).First(i => int.TryParse(duel.Sprite(p.player, $"player1_Cards[{i}]"), out int v) && v is > 15 and < 50)).ToArray();
        // This is the total the poker cards must reach: the number card's value plus wrong, so a
        // card of 23 with a wrong of 1 asks for 24.
        var totals = plays.Select((p, i) => int.Parse(duel.Sprite(p.player, $"player1_Cards[{played[i]}]")) + (p.wrong ?? 0)).ToArray();
        for (int i = 0; i < plays.Length; i++) duel.PlayNumber(plays[i].player, played[i]);
        duel.Until("Pick_Poker");
        // The predicate makes Poker choose a hand that shares a card with used only when wrong is
        // 0, and a hand that shares none otherwise.
        var hands = plays.Select((p, i) => Duel.Poker(totals[i], p.pattern, cards => cards.Intersect(used).Any() == (p.wrong == 0))).ToArray();
        for (int i = 0; i < plays.Length; i++) duel.PlayPoker(plays[i].player, hands[i]);
        // The cards just played join used, for later rounds of the same test.
        used.UnionWith(hands.SelectMany(h => h));
        // Waiting for the next Check_Card lets Settlement and Change finish before the caller
        // checks hearts and slots.
        duel.Until("Check_Card");
        return played;
    }
}
