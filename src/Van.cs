using UnityEngine;

/// <summary>
/// The mission's extra car. A closed van is kicked open by the first human that reaches it: its hidden
/// wave comes out, and the mission gives its extra reward.
/// </summary>
public class Van : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private float kickDistance = 40f;

    private bool isOpened;
    private MissionInfo mission;

    public void Init(bool isOpened, MissionInfo mission)
    {
        this.isOpened = isOpened;
        this.mission = mission;
        animator.Play(isOpened ? "opened" : "closed");
    }

    private void FixedUpdate()
    {
        if (isOpened || mission == null || GameController.Instance.BattleState != GameController.BattleStateEnum.InProgress)
        {
            return;
        }

        foreach (ICommonBehaviour unit in GameController.Instance.UnitRegister.GetUnits(UnitTeam.Left))
        {
            if (unit is CommonHumanBehaviour && !unit.IsDead && Mathf.Abs(unit.XZ.x - transform.position.x) <= kickDistance)
            {
                Open();
                return;
            }
        }
    }

    private void Open()
    {
        isOpened = true;
        animator.Play("open");
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayVanKick());
        ExtraCarsManager.Instance.SetNeedExtraReward();

        foreach (DeckItem item in Spawner.ParseDeckFromString(mission.ExtraCarInfo.ExtraWave))
        {
            for (int i = 0; i < item.Count; i++)
            {
                GameController.Instance.ZombieSpawner.SpawnUnit(item.CreatureType, transform.position.x, transform.position.z);
            }
        }
    }
}
