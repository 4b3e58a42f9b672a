/*
 * Waits spawnDelay seconds, then plays the unit's spawn clip on its own animator. When the clip
 * finishes, that animator is hidden and HumanSpawner spawns the real unit at the drop's x and z.
 * The coroutine then waits for the flare animator to leave its spawn and idle states before
 * enabling the fading component. Update runs alongside it: it creates black smoke while the flare
 * is idle, kills the smoke when the flare leaves idle, and shows the light only during idle. The
 * coroutine starts again on every enable and stops on disable.
 */
using System.Collections;
using UnityEngine;

public class SpecOpsDrop : MonoBehaviour
{
    [SerializeField] Animator flareAnimator;
    [SerializeField] SpriteRenderer flareSprite;
    [SerializeField] Animator spawnAnimator;
    [SerializeField] CreatureTemplate.CreatureType unitID;
    [SerializeField] float spawnDelay;
    [SerializeField] FadingBattleFx fadingComponent;
    [SerializeField] FxBlackSmoke smokePrefab;
    [SerializeField] Transform smokeHolder;
    [SerializeField] Animator lightAnimator;

    Coroutine waitAndSpawn;
    FxBlackSmoke smoke;

    private void OnEnable()
    {
        waitAndSpawn = StartCoroutine(WaitAndSpawn());
        lightAnimator.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        if (waitAndSpawn != null)
        {
            StopCoroutine(waitAndSpawn);
            waitAndSpawn = null;
        }
    }

    private void Update()
    {
        var isIdleClip = flareAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == ClipData.HashIdle;
        // && binds tighter than ||, so this is true only when the smoke has to change: idle with
        // no smoke yet, or not idle with smoke still present.
        var shouldShowSmoke = isIdleClip && smoke == null || !isIdleClip && smoke != null;
        if (shouldShowSmoke)
        {
            if (isIdleClip)
            {
                smoke = Instantiate(smokePrefab, smokeHolder, false);
                // The smoke is parented without keeping world position, then moved 6 units up and
                // 0.1 in z from the holder's placement.
                smoke.transform.position += new Vector3(0, +6, 0.1f);
            }
            else
            {
                smoke.Kill();
                smoke = null;
            }
        }

        lightAnimator.gameObject.SetActive(isIdleClip);
    }

    private bool IsFlareAnimatorWorking()
    {
        var hash = flareAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash;
        return hash == ClipData.HashSpawn || hash == ClipData.HashIdle;
    }

    IEnumerator WaitAndSpawn()
    {
        yield return new WaitForSeconds(spawnDelay);
        PlaySpawn();

        // normalizedTime reaches 1 when the first pass of the current state ends, so this waits
        // one full play of the spawn clip, checking every physics step.
        while (spawnAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            yield return WaitFor.FixedUpdate;
        }

        spawnAnimator.gameObject.SetActive(false);
        // The facing comes from the spawner's team, so the unit moves the same way as the other
        // units HumanSpawner places.
        HumanSpawner.Instance.SpawnUnit(unitID, transform.position.x, transform.position.z, Spawner.TeamToDir(HumanSpawner.Instance.Team), Colors.DefaultUnitColor);

        while (IsFlareAnimatorWorking())
        {
            yield return WaitFor.FixedUpdate;
        }

        fadingComponent.enabled = true;
    }

    void PlaySpawn()
    {
        spawnAnimator.gameObject.SetActive(true);
        CreatureTemplate.ApplyAnimOffsetY(unitID, spawnAnimator.transform);
        // The unit's animator controller is loaded from its asset bundle on every spawn and
        // swapped in before the clip is played from time 0.
        var data = GameController.Instance.AssetBundleLoaderUnitData.LoadBundle(unitID);
        spawnAnimator.runtimeAnimatorController = data.Animator;
        spawnAnimator.Play(ClipData.HashSpawn, 0, 0);
    }
}
