/// <summary>
/// The cephalopoda: a zombie whose death wins the battle.
/// </summary>
public class CephalopodaBehaviour : ZombieBehaviour
{
}
