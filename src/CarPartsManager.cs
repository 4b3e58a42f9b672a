using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SaveGame;

/// <summary>
/// The bus parts the player owns, mounted or not; kept in the save.
/// </summary>
public class CarPartsManager : ISaveable
{
    private const string SaveKey = "car.parts";

    private static CarPartsManager instance = new CarPartsManager();
    public static CarPartsManager Instance { get { return instance; } }

    private List<OwnedPart> ownedParts = new List<OwnedPart>();

    public IEnumerable<OwnedPart> OwnedParts { get { return ownedParts; } }

    public IEnumerable<OwnedPart> PlacedParts { get { return ownedParts.Where(p => p.IsOnCar); } }

    public void AddOwnedPart(OwnedPart part)
    {
        ownedParts.Add(part);
    }

    /// <summary>
    /// Deletes up to count parts of this kind that are not mounted on the bus.
    /// </summary>
    public void DeleteUnequippedOwnedPart(CarPartId id, int count)
    {
        for (int i = ownedParts.Count - 1; i >= 0 && count > 0; i--)
        {
            if (ownedParts[i].Id == id && !ownedParts[i].IsOnCar)
            {
                ownedParts.RemoveAt(i);
                count--;
            }
        }
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverLocal.SaveItem(SaveKey, JsonConvert.SerializeObject(ownedParts));
    }

    public void CleanupBeforeOnLoad()
    {
        ownedParts = new List<OwnedPart>();
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        string saved = loaderLocal.LoadItem<string>(SaveKey, null);
        if (saved != null)
            ownedParts = JsonConvert.DeserializeObject<List<OwnedPart>>(saved);
    }
}
