/// <summary>
/// Vertical offsets of a creature's art: the feet and the shadow on the ground line, the sprite
/// raised by the template's AnimOffsetY.
/// </summary>
public static class CreaturesOffsets
{
    public static void GetFootOffsetY(CreatureTemplate.CreatureType type, out float footOffsetY, out float spriteOffsetY, out float shadowOffsetY)
    {
        CreatureTemplate template = UnitsManager.Instance.GetCreature(UnitsManager.GetRealType(type));
        footOffsetY = 0f;
        spriteOffsetY = template != null ? template.AnimOffsetY : 0f;
        shadowOffsetY = 0f;
    }
}
