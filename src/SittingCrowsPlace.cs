using UnityEngine;

/// <summary>
/// Crows sitting by the road, on some battles; they fly off crying when the final wave comes.
/// </summary>
public class SittingCrowsPlace : MonoBehaviour
{
    private const string FlyAwayState = "fly_away";

    [SerializeField] private float spawnChance = 0.5f;
    [SerializeField] private Animator animator;
    [SerializeField] private float flyAwayDuration = 2f;

    private bool flewAway;

    /// <summary>
    /// Places the crows with the prefab's chance; a scene without the prefab has no crows.
    /// </summary>
    public static void TrySpawn(SittingCrowsPlace prefab)
    {
        if (prefab == null || Random.value >= prefab.spawnChance)
            return;

        Instantiate(prefab);
    }

    private void Update()
    {
        if (flewAway || GameController.Instance == null || !GameController.Instance.WasFinalWave)
            return;

        flewAway = true;
        animator.Play(FlyAwayState);
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.FinalWave());
        Destroy(gameObject, flyAwayDuration);
    }
}
