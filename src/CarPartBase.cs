using UnityEngine;

/// <summary>
/// A part mounted on the bus. Its health is the shield it gives the bus; shield damage breaks
/// the parts one by one.
/// </summary>
public class CarPartBase : MonoBehaviour
{
    public OwnedPart OwnedPart { get; private set; }

    public HealthPoints HP { get; private set; }

    public void Init(OwnedPart ownedPart)
    {
        OwnedPart = ownedPart;
        HP = new HealthPoints(BusManager.Instance.GetPartFeatureValue(ownedPart.Id, BusManager.Feature.Shield));
    }

    /// <summary>
    /// True when the part is broken by this hit; a broken part is hidden.
    /// </summary>
    public bool Attacked(int damage)
    {
        HP.Subtract(damage, false);
        if (HP.Current > 0)
            return false;

        gameObject.SetActive(false);
        return true;
    }
}
