/*
 * Gives a human unit a grenade throw with a cooldown, triggered by an on-unit button outside PvP
 * and automatically in PvP. A request stores CustomMainLoopActionGrenade as CustomMainLoopAction,
 * which HumanBehaviour's main loop runs. The special clip of that action fires an animation event
 * that spawns the grenade and starts the cooldown. State changes such as freeze, debuff, battle
 * end, PvP block, death and cooldown end go through CheckSpecialAction. It re-evaluates
 * IsGrenadeThrowAvailable and either toggles the button or, in PvP, requests the throw.
 */
using System.Collections;
using UnityEngine;
 
public class GrenaderBehaviour : HumanBehaviour
{
    private BattleUnitButton button;
 
    public GrenaderBehaviour()
    {
        
    }
 
    /// <summary>
    /// True while any custom main-loop action is set, not only a grenade throw.
    /// </summary>
    private bool GrenadeRequested => CustomMainLoopAction != null;
    private bool grenadeOnCooldown;
 
    /// <summary>
    /// Loads the grenade unit bundle on each access and picks the prefab whose name equals the
    /// item_grenade type name by ordinal comparison.
    /// </summary>
    private GameObject GrenadePrefab
    {
        get
        {
            UnitDataScriptableObject so = GameController.Instance.AssetBundleLoaderUnitData.LoadBundle(CreatureTemplate.CreatureType.item_grenade);
            string prefabName = CreatureTemplate.CreatureType.item_grenade.ToString();
            GameObject grenadePrefab = so.Prefabs.Find(p => prefabName.Equals(p.name, System.StringComparison.Ordinal));
            return grenadePrefab;
        }
    }
 
    public override void InitHuman(Spawner.SpawnInfo info)
    {
        base.InitHuman(info);
 
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            GameController.Instance.PVPBattleGui.BlockedSet += OnPvpBlockSet;
        }
        else
        {
            button = info.BattleUnit.GetBattleUnitButtonInstance(UnitButtonOffset);
            button.Init(BattleUnitButton.Type.Grenade);
            button.Clicked += RequestSpecialAction;
        }
 
        FreezeEffectChanged += OnFreezeChanged;
        FreezeDebuffActiveChanged += OnFreezeDebuffActiveChanged;
        GameController.Instance.BattleEnded += OnBattleEnded;
 
        // Sets the initial button state, or in PvP requests the first throw at once if it is
        // already allowed.
        CheckSpecialAction();
 
        if (Settings.Instance.LocalSave.IsDebugEffectsOn)
        {
            GrenadeBehaviour grenade = Object.Instantiate(GrenadePrefab, transform, false).GetComponent<GrenadeBehaviour>();
            grenade.transform.localPosition = GetGrenadeOffset();
            grenade.MoveDirX = Targeter.MoveDirectionX;
            grenade.SetupAsPreview();
        }
    }
 
    private void RequestSpecialAction()
    {
        if (!IsGrenadeThrowAvailable())
            return;
 
        // Setting the action makes GrenadeRequested true, so the following check disables the
        // button and blocks a second request.
        CustomMainLoopAction = CustomMainLoopActionGrenade();
        CheckSpecialAction();
    }
 
    private IEnumerator CustomMainLoopActionGrenade()
    {
        var routine = CoPlayClipOnce(ClipSpecial, SpecialAnimationEvent);
        // The clip stops early if the unit dies; either way the action is cleared and availability
        // is checked again.
        while (!IsDead && routine.MoveNext())
        {
            yield return routine.Current;
        }
        CustomMainLoopAction = null;
        CheckSpecialAction();
    }
 
    private void SpecialAnimationEvent()
    {
        SpawnGrenade();
    }
 
    private Vector3 GetGrenadeOffset()
    {
        // Example: facing left (-1) gives an offset of (-42, 0, 74), 42 units ahead in x and 74
        // deeper along z.
        return new Vector3(Targeter.MoveDirectionX * 42, 0, 74);
    }
 
    private void SpawnGrenade()
    {
        GrenadeBehaviour grenade = Object.Instantiate(GrenadePrefab).GetComponent<GrenadeBehaviour>();
        grenade.MoveDirX = Targeter.MoveDirectionX;
        grenade.transform.position = XYZ + GetGrenadeOffset();
        grenade.transform.localScale = Scale;
 
        // The cooldown starts when the grenade actually spawns at the animation event, not when
        // the throw was requested.
        grenadeOnCooldown = true;
        CheckSpecialAction();
        StartCoroutine(StartGrenadeCooldown());
    }
 
    private IEnumerator StartGrenadeCooldown()
    {
        float waitStart = Time.fixedTime;
        // Example: spawned at fixed time 12 with a 5-second cooldown, the flag clears at the first
        // fixed update at or after 17.
        float waitDuration = BattleParams.Instance.GrenaderGrenadeCooldownSeconds;
        float waitEnd = waitStart + waitDuration;
        while (Time.fixedTime < waitEnd)
        {
            yield return WaitFor.FixedUpdate;
        }
        grenadeOnCooldown = false;
        CheckSpecialAction();
    }
 
    private void CheckSpecialAction()
    {
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            // In PvP there is no button, so every check tries to throw right away;
            // RequestSpecialAction returns early if the throw is unavailable.
            RequestSpecialAction();
        }
        else if (button != null)
        {
            button.Toggle(IsGrenadeThrowAvailable());
        }
    }
 
    private bool IsGrenadeThrowAvailable()
    {
        // Without a controller, or in any battle state other than InProgress, the throw is
        // blocked.
        if (GameController.Instance == null || GameController.Instance.BattleState != GameController.BattleStateEnum.InProgress)
            return false;
 
        if (GrenadeRequested)
            return false;
 
        if (IsFrozen)
            return false;
 
        if (FreezeDebuffActive)
            return false;
 
        if (IsDead)
            return false;
 
        if (grenadeOnCooldown)
            return false;
 
        if (GameController.Settings.Mode == GameController.Mode.PvP && GameController.Instance.PVPBattleGui.Blocked)
            return false;
 
        return true;
    }
 
    private void OnFreezeChanged(ICommonBehaviour unit)
    {
        CheckSpecialAction();
    }
 
    private void OnFreezeDebuffActiveChanged()
    {
        CheckSpecialAction();
    }
 
    private void OnBattleEnded()
    {
        CheckSpecialAction();
    }
 
    private void OnPvpBlockSet()
    {
        CheckSpecialAction();
    }
 
    protected override void OnDieAnimEvent()
    {
        base.OnDieAnimEvent();
 
        // The death animation event also triggers a small explosion for this creature type.
        SmallExplosionDeath(CreatureType);
    }
 
    protected override void Die()
    {
        MarkDisintegrated();
        CheckSpecialAction();
        base.Die();
    }
 
    private void OnDestroy()
    {
        if (GameController.Instance!=null)
        {
            GameController.Instance.BattleEnded -= OnBattleEnded;
            if (GameController.Instance.PVPBattleGui != null)
                GameController.Instance.PVPBattleGui.BlockedSet -= OnPvpBlockSet;
        }
 
    }
}
