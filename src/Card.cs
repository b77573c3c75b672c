/// <summary>
/// Holds one playing card as a numeric rank and one of four suits.
/// </summary>
public class Card
{
    public int Rank { get; set; }
    public Suit CardSuit { get; set; }

    public Card(int rank, Suit suit)
    {
        Rank = rank;
        CardSuit = suit;
    }

    public enum Suit
    {
        Spade, Heart, Club, Diamond
    }
}
