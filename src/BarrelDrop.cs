/*
 * Plays a drop animation chosen from the serialized barrel type and reacts to the animation events
 * the handler forwards. The first event plays a hit sound, spawns dust and a box-collider
 * explosion whose damage is the upgrade manager's Power value for that type. The second spawns the
 * barrel prefab on the left team and destroys this object; later events are counted but do
 * nothing.
 */
using UnityEngine;

public class BarrelDrop : MonoBehaviour
{
    [SerializeField] string barrelType = "barrel";
    [SerializeField] CommonBaseBehaviour barrelInstance;
    [SerializeField] Animator animator;
    [SerializeField] AnimationEventHandler animationHandler;
    int eventCount;

    CreatureTemplate.CreatureType Type
    {
        // Parsing is case-sensitive, so a barrelType string that matches no CreatureType member
        // exactly makes Enum.Parse throw.
        get { return (CreatureTemplate.CreatureType)System.Enum.Parse(typeof(CreatureTemplate.CreatureType), barrelType, false); }
    }

    void Awake()
    {
        var animName = Type + "_drop";
        animator.Play(animName);
        animationHandler.AnimationEvent = OnAnimationEvent;
    }

    void OnAnimationEvent()
    {
        eventCount++;
        if (eventCount == 1)
        {
            OnBehindGround();
        }
        else if (eventCount == 2)
        {
            OnHitGround();
        }
    }

    void OnBehindGround()
    {
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.BarrelHit());
        Instantiate(GameController.Instance.BattleEffects.FxDustExplosion, transform.position, Quaternion.identity);
        var boxExp = Instantiate(GameController.Instance.Explosions.BoxColliderExplosion, transform.position, Quaternion.identity);
        // The cast truncates the upgrade value, so 12.9 becomes 12 damage.
        var dmg = (int)BattleItemUpgradeManager.Instance.GetParameterValue(Type, BattleItemUpgradeManager.UpgradeType.Power);
        boxExp.Init(Type, dmg);
    }

    void OnHitGround()
    {
        // The barrel appears where the drop object stands, just before the drop object is
        // destroyed.
        var barrel = Instantiate(barrelInstance, transform.position, Quaternion.identity);
        barrel.Init(UnitTeam.Left);
        Destroy(gameObject);
    }
}
