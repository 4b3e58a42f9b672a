/// <summary>
/// The battle's fire; a campaign battle keeps no fire state of its own beyond its fire zones
/// (FireZonesTracker).
/// </summary>
public class FireManager
{
}
