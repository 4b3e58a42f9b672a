/*
 * Builds a mission's battle backdrop. Init shifts the level for certain sets, loads the dependent
 * bundles and the set's resource bundle, then tiles one sprite strip per parallax layer.
 * Afterwards it creates the sand and rain effects and instantiates the background and foreground
 * prefabs. Tiling runs before the weather effects because it computes maxHeight, which both of
 * them receive. The sand effect is polled each fixed step, and both effects are disposed along
 * with this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
    /// <summary>
    /// Sorting orders for the parallax sprites: lower draws further back, so the sky sits behind
    /// the roads.
    /// </summary>
    public const int SkyLayerOrder = -105;
    public const int FarForestsLayerOrder = -104;
    public const int ForestsLayerOrder = -103;
    public const int RoadsLayerOrder = -102;

    [SerializeField]
    private Transform levelTransform;
    [SerializeField]
    private Transform skyTransform;
    [SerializeField]
    private Transform farForestsTransform;
    [SerializeField]
    private Transform forestsTransform;
    [SerializeField]
    private Transform roadsTransform;
    [SerializeField]
    private Transform backgroundTransform;
    [SerializeField]
    private Transform foregroundTransform;
    [SerializeField]
    private Transform sandEffectTransform;
    [SerializeField]
    private Transform rainEffectTransform;
    [SerializeField]
    private Shader gradientShader;
    [SerializeField]
    private ParticleSystem sandEffectParticleSystem;
    [SerializeField]
    private List<BackgroundBundlesDependencies> dependencies;      

    /// <summary>
    /// One parallax layer: its sorting order, sprite key, parent transform and the length of one
    /// tiled strip.
    /// </summary>
    private class ParallaxObject
    {
        public ParallaxObject(int layerOrder, string key, Transform parent)
        {
            LayerOrder = layerOrder;
            Key = key;
            SelfTransform = parent;
            Shift = 0;
        }

        public int LayerOrder { get; private set; }
        public string Key { get; private set; }
        public Transform SelfTransform { get; private set; }
        /// <summary>
        /// Set to the strip length by the copy 0 pass, so copy n sits n strip lengths to the right.
        /// </summary>
        public int Shift { get; set; }
    }

    private List<ParallaxObject> parallaxObjects = new List<ParallaxObject>();
    private RainEffect rainEffect = new RainEffect();

    private SetBattleResourcesScriptable resources;
    private MissionInfo mission;
    private SandEffect sandEffect;
    /// <summary>
    /// Tallest parallax sprite height seen so far, in whole units.
    /// </summary>
    private int maxHeight;

    public Transform Sky
    {
        get { return skyTransform; }
    }

    public Transform FarForest
    {
        get { return farForestsTransform; }
    }

    public Transform Forest
    {
        get { return forestsTransform; }
    }

    public SandEffect SandEffect
    {
        get { return sandEffect; }
    }

    public RainEffect RainEffect
    {
        get { return rainEffect; }
    }

    public void Init(MissionInfo mission)
    {
        this.mission = mission;

        DoSetDependentShiftByY(mission.SetId);
        // Loads every bundle listed for this set id before the set's own resource bundle, which is
        // looked up by the set id as its key.
        foreach (BackgroundBundlesDependencies dependency in dependencies)
        {
            if (dependency.NeedForSet(mission.SetId))
                GameController.Instance.AssetBundleLoaderSetBattleResources.LoadBundle(dependency.Key);
        }
        resources = GameController.Instance.AssetBundleLoaderSetBattleResources.LoadBundle(mission.SetId.ToString());

        string skyKey = MissionsStorage.Instance.GetMissionParallax(mission.Id, MissionsStorage.ParallaxLayer.Sky);
        string farForestKey = MissionsStorage.Instance.GetMissionParallax(mission.Id, MissionsStorage.ParallaxLayer.FarForest);
        string forestKey = MissionsStorage.Instance.GetMissionParallax(mission.Id, MissionsStorage.ParallaxLayer.Forest);
        string roadKey = MissionsStorage.Instance.GetMissionParallax(mission.Id, MissionsStorage.ParallaxLayer.Road);

        // In a sandstorm only the road layer is built.
        if (mission.WeatherType != MissionInfo.WeatherTypes.Sandstorm)
        {
            parallaxObjects.Add(new ParallaxObject(SkyLayerOrder, skyKey, skyTransform));
            parallaxObjects.Add(new ParallaxObject(FarForestsLayerOrder, farForestKey, farForestsTransform));
            parallaxObjects.Add(new ParallaxObject(ForestsLayerOrder, forestKey, forestsTransform));
        }
        parallaxObjects.Add(new ParallaxObject(RoadsLayerOrder, roadKey, roadsTransform));

        foreach (ParallaxObject prlxObject in parallaxObjects)
        {
            InstantiateParallaxObjects(mission.SetId, prlxObject, 0);
        }
        sandEffect = new SandEffect(sandEffectTransform, gradientShader, mission, sandEffectParticleSystem, maxHeight);
        rainEffect.Init(mission.WeatherType == MissionInfo.WeatherTypes.Rain, rainEffectTransform, maxHeight, mission.Weather);

        InstantiateGroundsPrefabs(mission.BackgroundName, mission.ForegroundName, 0);
    }

    private void InstantiateParallaxObjects(int setId, ParallaxObject prlxObject, int copyNum)
    {
        GameObject layerContainer = new GameObject(prlxObject.SelfTransform.name);
        layerContainer.transform.SetParent(prlxObject.SelfTransform, false);
        // For copy 0, Shift is still 0, so the strip starts at the layer origin.
        layerContainer.transform.localPosition = Vector3.right * copyNum * prlxObject.Shift;

        Sprite sprite = resources.Parallax.GetSprite(prlxObject.Key);
        // A missing sprite is reported in an alert and in the log, except in event missions and
        // PvP; the layer is then left empty with Shift 0.
        if (sprite == null)
        {
            if (!GameController.Settings.Mission.IsEvent && GameController.Settings.Mode != GameController.Mode.PvP)
            {
                string msg = "Parallax sprite '" + prlxObject.Key + "' was not found for setId: " + setId;
                NativeAlert.Instance.Show(msg);
                Debug.LogError(msg);
            }
            return;
        }

        // The value is truncated before doubling, so extents of 2.7 give a height of 4, kept only
        // if it is at least the earlier maximum.
        if (maxHeight <= (int)sprite.bounds.extents.y * 2)
            maxHeight = (int)sprite.bounds.extents.y * 2;

        int spriteSize = (int)sprite.bounds.extents.x * 2;
        int length = 0;
        // The tile count is 768 divided by the sprite width with integer division, plus one; a
        // width of 6 gives 129 tiles and a strip of 774.
        for (int i = 0; i < (int)Mathf.Ceil((float)(768 / spriteSize)) + 1; i++)
        {
            GameObject go = new GameObject();
            go.name = i.ToString();
            go.transform.SetParent(layerContainer.transform, false);
            go.transform.localPosition = new Vector3(i * spriteSize, 0, 0);

            var spriteRenderer = go.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            spriteRenderer.sortingOrder = prlxObject.LayerOrder;
            length += spriteSize;
        }

        // Only the first copy sets the strip length used to offset later copies.
        if (copyNum == 0)
        {
            prlxObject.Shift = length;
        }
    }

    private void InstantiateGroundsPrefabs(string backgroundName, string foregroundName, float shift)
    {
        // Unlike parallax sprites, a missing background or foreground prefab throws.
        var backgroundPrefab = resources.Backgrounds.GetPrefab(backgroundName);
        if (backgroundPrefab != null)
        {
            var goBackground = Instantiate(backgroundPrefab);
            goBackground.transform.SetParent(backgroundTransform, false);
            goBackground.transform.localPosition = Vector3.right * shift;
        }
        else
        {
            throw new System.Exception("Not found Background: " + backgroundName + "; Mission: " + mission.Id);
        }

        var foregroundPrefab = resources.Foregrounds.GetPrefab(foregroundName);
        if (foregroundPrefab != null)
        {
            var goForeground = Instantiate(foregroundPrefab);
            goForeground.transform.SetParent(foregroundTransform, false);
            goForeground.transform.localPosition = Vector3.right * shift;
        }
        else
        {
            throw new System.Exception("Not found Foreground: " + foregroundName + "; Mission: " + mission.Id);
        }
    }

    void FixedUpdate()
    {
        if (sandEffect != null)
            sandEffect.CheckStormStart();
    }

    private void OnDestroy()
    {
        if (sandEffect != null)
            sandEffect.Dispose();
        if (rainEffect != null)
            rainEffect.Dispose();
        resources = null;
    }

    private void DoSetDependentShiftByY(int setId)
    {
        float setDependentShift = GetSetDependentShiftByY(setId);

        // Adds to the current local y, so the offset stacks on the scene's placement.
        levelTransform.SetLocalY(levelTransform.localPosition.y + setDependentShift);
    }

    private float GetSetDependentShiftByY(int setId)
    {
        // Set -5 raises the level by 42 in local y; every other set is left unshifted.
        if (setId == -5)
        {
            return 42f;
        }
        return 0f;
    }
}
