/// <summary>
/// An item picked up during a battle; counted by reference.
/// </summary>
public class CollectableItem
{
}
