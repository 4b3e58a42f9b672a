/// <summary>
/// A unit of a PvP deck and the slot it stands in.
/// </summary>
public class PVPUnit
{
    public CreatureTemplate.CreatureType CreatureType { get; set; }

    public int Position { get; set; }
}
