/// <summary>
/// Targeting data of one creature type; Empty stands for a type with no data.
/// </summary>
public class UnitTargetingInfo
{
    public static readonly UnitTargetingInfo Empty = new UnitTargetingInfo();
}
