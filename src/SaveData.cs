/*
 * Wraps one JSON object as both writer and reader of saved values, keyed by string.
 */
using Newtonsoft.Json.Linq;

namespace SaveGame
{
    /// <summary>
    /// One part of the save (local or server), kept as a JSON object.
    /// </summary>
    public class SaveData : ISaver, ILoader
    {
        public JObject Items { get; private set; }

        public SaveData(JObject items)
        {
            // A null object, as for a new game, gives an empty part, so every load falls back to
            // its default.
            Items = items ?? new JObject();
        }

        public void SaveItem<T>(string key, T value)
        {
            // A null value is stored as JSON null, which LoadItem treats like a missing key.
            Items[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        public T LoadItem<T>(string key, T defaultValue)
        {
            T value;
            LoadItem(key, out value, defaultValue);
            return value;
        }

        public bool LoadItem<T>(string key, out T value, T defaultValue)
        {
            JToken token;
            // Returns false with the default when the key is absent or null; otherwise the token
            // is converted, and a token of the wrong shape makes ToObject throw.
            if (!Items.TryGetValue(key, out token) || token.Type == JTokenType.Null)
            {
                value = defaultValue;
                return false;
            }

            value = token.ToObject<T>();
            return true;
        }
    }
}
