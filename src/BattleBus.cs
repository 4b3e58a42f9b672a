using DG.Tweening;
using UnityEngine;

/// <summary>
/// The players' bus: it arrives with Bill, holds the human spawner and the bus base, and drives
/// off after a win.
/// </summary>
public class BattleBus : CommonCar
{
    private const float ShakeOffset = 3f;
    private const float ShakeTime = 0.05f;

    [SerializeField] private HumanSpawner spawner;
    [SerializeField] private BusBill bill;
    [SerializeField] private Transform carcass;

    private Tween shakeTween;

    public BusBehaviour BusBehaviour { get; private set; }

    public HumanSpawner Spawner { get { return spawner; } }

    public BusBill Bill { get { return bill; } }

    /// <summary>
    /// Bill is the driver: while he is out of the bus, the bus does not drive.
    /// </summary>
    public BusBill DriverMoveFromBus { get { return bill; } }

    public BusPresenter Presenter { get; private set; }

    private void Awake()
    {
        BusBehaviour = GetComponent<BusBehaviour>();
    }

    public void Init(BusPresenter presenterPrefab)
    {
        Presenter = BusPresenter.Create(presenterPrefab);
        Presenter.transform.SetParent(carcass, false);
    }

    public void ShowWithBill(WaterManager waterManager)
    {
        CarSlowsFinished += () => bill.Show(waterManager);
        Arrive();
    }

    public bool IsInsideBus(float x, float z)
    {
        float centerX = transform.position.x;
        return x >= centerX - BusBehaviour.BusHalfWidth && x <= centerX + BusBehaviour.BusHalfWidth && z >= BusBehaviour.BusMinZ;
    }

    public void ShakeCarcassOnHit()
    {
        TweenUtils.KillAndNull(ref shakeTween, true);
        shakeTween = DOTween.Sequence()
            .Append(carcass.DOLocalMoveX(carcass.localPosition.x + ShakeOffset, ShakeTime))
            .Append(carcass.DOLocalMoveX(carcass.localPosition.x, ShakeTime))
            .OnKill(() => shakeTween = null);
    }
}
