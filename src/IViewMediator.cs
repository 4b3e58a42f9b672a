/// <summary>
/// The PvP menu that its colleague views report to.
/// </summary>
public interface IViewMediator
{
}
