using System.Collections.Generic;

/// <summary>
/// The burning zones on the battlefield, so that units can keep out of them.
/// </summary>
public class FireZonesTracker
{
    private readonly List<AoeObject> zones = new List<AoeObject>();

    public List<AoeObject> Zones
    {
        get { return zones; }
    }

    public void AddZone(AoeObject zone)
    {
        zones.Add(zone);
    }

    public void RemoveZone(AoeObject zone)
    {
        zones.Remove(zone);
    }
}
