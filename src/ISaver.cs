/*
 * Stores a value under a string key for ILoader to read back.
 */
namespace SaveGame
{
    public interface ISaver
    {
        void SaveItem<T>(string key, T value);
    }
}
