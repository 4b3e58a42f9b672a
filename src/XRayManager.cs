/// <summary>
/// The X-ray view of specials (which special act a unit is in).
/// </summary>
public class XRayManager
{
    public enum SpecialsType
    {
        Default,
        Minigun
    }

    private static XRayManager instance = new XRayManager();

    public static XRayManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Whether the X-ray view is on; every battle starts with it off.
    /// </summary>
    public bool IsActive { get; private set; }

    public void InitForBattle()
    {
        IsActive = false;
    }
}
