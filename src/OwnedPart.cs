/// <summary>
/// One bus part the player owns, and the slot of the bus it is mounted in, if any.
/// </summary>
public class OwnedPart
{
    public const int NoCar = -1;

    public OwnedPart(CarPartId id, int slot)
    {
        Id = id;
        Slot = slot;
    }

    public CarPartId Id { get; private set; }

    public int Slot { get; private set; }

    public bool IsOnCar { get { return Slot != NoCar; } }

    public void SetNoCar()
    {
        Slot = NoCar;
    }
}
