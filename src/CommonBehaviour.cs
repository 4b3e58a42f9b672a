using UnityEngine;

/// <summary>
/// What units and bases share: the team, the kind, the position and the box that the unit takes on
/// the battlefield.
/// </summary>
public class CommonBehaviour : MonoBehaviour
{
    public UnitTeam Team { get; private set; }

    public UnitType Type { get; set; }

    public FxHealthBar HealthBar { get; protected set; }

    /// <summary>
    /// Size of the box along x, centred on the position.
    /// </summary>
    public float Width { get; set; }

    /// <summary>
    /// Size of the box along z (depth), centred on the position.
    /// </summary>
    public float Depth { get; set; }

    public Vector3 XYZ
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    public Vector2 XZ
    {
        get { return new Vector2(transform.position.x, transform.position.z); }
    }

    public virtual Vector3 Scale
    {
        get { return transform.localScale; }
    }

    public float Left
    {
        get { return XYZ.x - Width / 2; }
    }

    public float Right
    {
        get { return XYZ.x + Width / 2; }
    }

    public float Front
    {
        get { return XYZ.z - Depth / 2; }
    }

    public float Back
    {
        get { return XYZ.z + Depth / 2; }
    }

    public virtual void Init(UnitTeam team)
    {
        Team = team;
    }

    public virtual void Destroy()
    {
        Destroy(gameObject);
    }
}
