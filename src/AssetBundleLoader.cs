using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads assets of type T2 by key from an asset bundle, opening the bundle on first use. Loaders of
/// the same bundle share it, as Unity opens a bundle only once.
/// </summary>
public class AssetBundleLoader<T1, T2> : IDisposable where T2 : Object
{
    private readonly string bundleName;
    private readonly Dictionary<T1, T2> loaded = new Dictionary<T1, T2>();

    public AssetBundleLoader(string bundleName)
    {
        this.bundleName = bundleName;
    }

    /// <summary>
    /// The asset named after the key, or null when the bundle has none.
    /// </summary>
    public T2 LoadBundle(T1 key)
    {
        T2 asset;
        if (loaded.TryGetValue(key, out asset) && asset != null)
        {
            return asset;
        }

        var bundle = FindLoadedBundle() ?? AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, bundleName));
        asset = bundle != null ? bundle.LoadAsset<T2>(key.ToString()) : null;
        loaded[key] = asset;
        return asset;
    }

    public void Dispose()
    {
        loaded.Clear();
        var bundle = FindLoadedBundle();
        if (bundle != null)
        {
            bundle.Unload(false);
        }
    }

    private AssetBundle FindLoadedBundle()
    {
        return AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(b => b.name == bundleName);
    }
}
