/// <summary>
/// The units' art by creature type from the units bundle.
/// </summary>
public class AssetBundleLoaderUnitsData : AssetBundleLoader<CreatureTemplate.CreatureType, UnitDataScriptableObject>
{
    public AssetBundleLoaderUnitsData(string bundleName) : base(bundleName)
    {
    }
}
