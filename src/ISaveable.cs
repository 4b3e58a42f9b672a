namespace SaveGame
{
    /// <summary>
    /// A part of the game state kept in the save: local values and values synced with the server.
    /// </summary>
    public interface ISaveable
    {
        void OnSave(ISaver saverLocal, ISaver saverServer);

        void CleanupBeforeOnLoad();

        void OnLoad(ILoader loaderLocal, ILoader loaderServer);
    }
}
