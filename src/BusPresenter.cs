/*
 * Builds a bus's look from a prefab: each Create clones it and mounts one new CarPartBase child
 * per owned part, kept in mounting order. The player's version mounts the parts placed on the car;
 * the other takes scale, paint, wear and level from its caller. GetWindowsForMakeDamage then hands
 * those parts out as a queue.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bus's look: the player's own (Create(prefab)) or another player's, with its paint, mounted
/// parts and wear.
/// </summary>
public class BusPresenter : MonoBehaviour
{
    [SerializeField] private SpriteRenderer body;

    /// <summary>
    /// Filled only by Mount, in the order the owned parts were enumerated.
    /// </summary>
    private readonly List<CarPartBase> parts = new List<CarPartBase>();

    /// <summary>
    /// Set only by the second Create; the player's bus keeps the defaults.
    /// </summary>
    public PaintManager.Paint Paint { get; private set; }
    public int Mileage { get; private set; }
    public int Dents { get; private set; }
    public int Level { get; private set; }

    public static BusPresenter Create(BusPresenter prefab)
    {
        var presenter = Instantiate(prefab);
        presenter.name = "busPresenter";
        presenter.Mount(CarPartsManager.Instance.PlacedParts);
        return presenter;
    }

    public static BusPresenter Create(BusPresenter prefab, float scale, PaintManager.Paint paint, List<OwnedPart> parts, int mileage, int dents, int level)
    {
        var presenter = Instantiate(prefab);
        presenter.name = "busPresenterEnemy";
        presenter.transform.localScale = Vector3.one * scale;
        presenter.Paint = paint;
        presenter.Mileage = mileage;
        presenter.Dents = dents;
        presenter.Level = level;
        // Any paint other than red tints the body yellow.
        presenter.body.color = paint == PaintManager.Paint.red ? Color.red : Color.yellow;
        presenter.Mount(parts);
        return presenter;
    }

    private void Mount(IEnumerable<OwnedPart> ownedParts)
    {
        foreach (var ownedPart in ownedParts)
        {
            var part = new GameObject("part_" + ownedPart.Id).AddComponent<CarPartBase>();
            part.transform.SetParent(transform, false);
            part.Init(ownedPart);
            parts.Add(part);
        }
    }

    /// <summary>
    /// The mounted windows, in the order shield damage breaks them; null when there are none.
    /// </summary>
    public Queue<CarPartBase> GetWindowsForMakeDamage()
    {
        // A fresh queue each call, so dequeuing leaves the list intact.
        return parts.Count == 0 ? null : new Queue<CarPartBase>(parts);
    }
}
