/*
 * Keeps the set of paints the player owns and stores it as a JSON list under one key of the local
 * save. Loading first empties the list, then restores it from the saved text when the key exists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SaveGame;

/// <summary>
/// The bus paints and the ones the player owns; kept in the save.
/// </summary>
public class PaintManager : ISaveable
{
    public enum Paint
    {
        yellow,
        red
    }

    private const string SaveKey = "bus.paints";

    private static PaintManager instance = new PaintManager();
    public static PaintManager Instance { get { return instance; } }

    private List<Paint> ownedPaints = new List<Paint>();

    public void AddPaint(Paint paint)
    {
        // Adding a paint that is already owned does nothing, so the list holds no duplicates.
        if (!ownedPaints.Contains(paint))
            ownedPaints.Add(paint);
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        // Only the local saver is written. The server saver gets nothing.
        saverLocal.SaveItem(SaveKey, JsonConvert.SerializeObject(ownedPaints));
    }

    public void CleanupBeforeOnLoad()
    {
        ownedPaints = new List<Paint>();
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        // When the key is missing, the empty list left by CleanupBeforeOnLoad stays.
        string saved = loaderLocal.LoadItem<string>(SaveKey, null);
        if (saved != null)
            ownedPaints = JsonConvert.DeserializeObject<List<Paint>>(saved);
    }
}
