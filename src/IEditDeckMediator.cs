/// <summary>
/// The deck editor that its colleague views report to.
/// </summary>
public interface IEditDeckMediator
{
}
