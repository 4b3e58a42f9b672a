namespace SaveGame
{
    public interface ILoader
    {
        /// <summary>
        /// The saved value, or defaultValue when the key is missing.
        /// </summary>
        T LoadItem<T>(string key, T defaultValue);

        /// <summary>
        /// Whether the key is saved; value is the saved value, or defaultValue when it is not.
        /// </summary>
        bool LoadItem<T>(string key, out T value, T defaultValue);
    }
}
