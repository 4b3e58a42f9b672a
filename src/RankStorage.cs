using System.Collections.Generic;
using SaveGame;

/// <summary>
/// The player's XP and rank; the XP each rank needs comes from data/shop.json ("RankXP").
/// </summary>
public class RankStorage : ISaveable
{
    private static RankStorage instance = new RankStorage();
    public static RankStorage Instance { get { return instance; } }

    private readonly List<int> rankXP;

    private RankStorage()
    {
        rankXP = ShopUtils.Data("RankXP").ToObject<List<int>>();
    }

    public int XP { get; private set; }

    /// <summary>
    /// 1 at the start, one more for each RankXP threshold the XP reached past the first.
    /// </summary>
    public int PlayerLevel
    {
        get
        {
            int level = 0;
            while (level < rankXP.Count && XP >= rankXP[level])
                level++;
            return level;
        }
    }

    public void AddXP(int xp)
    {
        XP += xp;
    }

    public void CleanupBeforeOnLoad()
    {
        XP = 0;
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        XP = loaderServer.LoadItem("RankStorage.XP", 0);
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("RankStorage.XP", XP);
    }
}
