/*
 * Produces weighted random picks and random numbers from named generators, one per RandomSeed. The
 * Common generator is always freshly created and never saved. Every other seed's generator state
 * is written to the server save as Base64 of its BinaryFormatter form and restored on load, so
 * those sequences continue across sessions. CleanupBeforeOnLoad has to run before OnLoad, because
 * OnLoad adds dictionary keys with Add, which throws on a key that is already present.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using SaveGame;


public class DropManager : ISaveable
{
    public enum RandomSeed
    {
        None            = 0,
        Common          = 1,
        PackRewards     = 2,
        Roulette        = 3,
        Craft           = 4,
        LegBoxRewards   = 5,
    }

    /// <summary>
    /// Limits deserialization to the Random type and int arrays, and throws SerializationException
    /// for any other type name found in the saved data.
    /// </summary>
    sealed class RandomStateBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(Random).FullName)
                return typeof(Random);
            if (typeName == typeof(int[]).FullName)
                return typeof(int[]);

            throw new SerializationException("Unexpected type in saved random state: " + typeName);
        }
    }

    static DropManager instance = new DropManager();

    Dictionary<RandomSeed, Random> randomGenerators;

    /// <summary>
    /// Only Common exists until OnLoad, so using any other seed earlier throws
    /// KeyNotFoundException.
    /// </summary>
    public DropManager()
    {
        randomGenerators = new Dictionary<RandomSeed, Random>
        {
            { RandomSeed.Common        , new Random() },
        };
    }

    public static DropManager Instance
    {
        get { return instance; }
    }

    public static TDropType GenerateDrop<TDropType>(int count, Func<int, TDropType> dropFunc, Func<int, int> weightFunc)
    {
        return Instance.GenerateBySeed<TDropType>(count, dropFunc, weightFunc, RandomSeed.Common);
    }

    /// <summary>
    /// Walks cumulative weights until the random roll falls below the running total. With weights
    /// 2, 3 and 5 the total is 10 and the roll is in 0..9; a roll of 4 passes 2 and stops at 5,
    /// which returns dropFunc(1). weightFunc is called twice per index.
    /// </summary>
    public TDropType GenerateBySeed<TDropType>(int count, Func<int, TDropType> dropFunc, Func<int, int> weightFunc, RandomSeed seed)
    {
        // A count of zero returns the type's default without calling either function.
        if (count == 0)
            return default(TDropType);
        
        int totalWeight = 0;
        for (int i = 0; i < count; ++i)
            totalWeight += weightFunc(i);

        int totalRand = randomGenerators[seed].Next(0, totalWeight);

        int currentTotalWeight = 0;
        for (int i = 0; i < count; ++i)
        {
            currentTotalWeight += weightFunc(i);
            if (totalRand < currentTotalWeight)
                return dropFunc(i);
        }

        // Reached when the total weight is zero, since Next(0, 0) returns 0 and 0 < 0 never holds;
        // the last item is then returned.
        return dropFunc(count - 1);
    }

    /// <summary>
    /// max is exclusive, as with System.Random.Next.
    /// </summary>
    public int RandomInt(int min, int max, RandomSeed seed)
    {
        return randomGenerators[seed].Next(min, max);
    }

    public float RandomFloat(float min, float max, RandomSeed seed)
    {
        return Convert.ToSingle(min + randomGenerators[seed].NextDouble() * (max - min));
    }

    public void CleanupBeforeOnLoad()
    {
        randomGenerators.Clear();
        randomGenerators.Add(RandomSeed.Common, new Random());
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        var binaryFormatter = new BinaryFormatter();
        binaryFormatter.Binder = new RandomStateBinder();
        foreach (RandomSeed seed in Enum.GetValues(typeof(RandomSeed)))
        {
            if (seed == RandomSeed.None || seed == RandomSeed.Common)
                continue;

            string rndEncoded;
            if (loaderServer.LoadItem("DropManager.Random." + seed.ToString(), out rndEncoded, (string)null))
            {
                var rndRawData = Convert.FromBase64String(rndEncoded);
                using (MemoryStream ms = new MemoryStream(rndRawData))
                    randomGenerators.Add(seed, (Random)binaryFormatter.Deserialize(ms));
            }
            else
            {
                // A seed with no saved state gets a generator seeded from Common, so its sequence
                // differs on each fresh load.
                var generator = new Random(RandomInt(0, Int32.MaxValue, RandomSeed.Common));
                randomGenerators.Add(seed, generator);
            }
        }
    }

    /// <summary>
    /// Serializes every generator except None and Common, under keys that match the ones OnLoad
    /// reads.
    /// </summary>
    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        var binaryFormatter = new BinaryFormatter();
        foreach (var item in randomGenerators)
        {
            if (item.Key == RandomSeed.None || item.Key == RandomSeed.Common)
                continue;

            byte[] rndRawData;
            using (MemoryStream ms = new MemoryStream())
            {
                binaryFormatter.Serialize(ms, item.Value);
                rndRawData = ms.ToArray();
            }

            saverServer.SaveItem("DropManager.Random." + item.Key.ToString(), Convert.ToBase64String(rndRawData));
        }
    }
}
