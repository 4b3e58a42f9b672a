using System.Collections;
using UnityEngine;

/// <summary>
/// The bus driver. When the bus has stopped he steps out and waits; once the water is full and
/// no human has been hired yet he fires once, which wakes the waiting zombies, then he gets back in.
/// </summary>
public class BusBill : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private AudioSource audioSource;

    public bool DidFire { get; private set; }

    public void Show(WaterManager waterManager)
    {
        gameObject.SetActive(true);
        StartCoroutine(CoShow(waterManager));
    }

    private IEnumerator CoShow(WaterManager waterManager)
    {
        yield return CoPlay("MoveFromBus");

        var register = GameController.Instance.UnitRegister;
        while (!register.HumanUnitHired && waterManager.Water.Current < waterManager.Water.Max)
            yield return WaitFor.FixedUpdate;

        if (!register.HumanUnitHired)
        {
            yield return CoPlay("Fire");
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.WeaponShoot(audioSource, Weapon.WeaponType.Shotgun));
            DidFire = true;
        }

        yield return CoPlay("MoveToBus");
        gameObject.SetActive(false);
    }

    private IEnumerator CoPlay(string clip)
    {
        animator.Play(clip);
        do
        {
            yield return WaitFor.FixedUpdate;
        }
        while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
    }
}
