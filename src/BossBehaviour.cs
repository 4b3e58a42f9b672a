/// <summary>
/// The boss zombie (z_boss): a zombie whose hits on a base show their damage at the base.
/// </summary>
public class BossBehaviour : ZombieBehaviour
{
}
