/// <summary>
/// One entry of a wave deck: a kind of creature and how many of it the deck holds.
/// </summary>
public class DeckItem
{
    public CreatureTypes Type { get; set; }

    public CreatureTemplate.CreatureType CreatureType { get; set; }

    public int Count { get; set; }
}
