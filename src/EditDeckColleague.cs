/*
 * Holds the IEditDeckMediator that derived components set through Init and read afterwards.
 */
using UnityEngine;

public class EditDeckColleague : MonoBehaviour
{
    protected IEditDeckMediator Mediator
    {
        get;
        private set;
    }

    protected void Init(IEditDeckMediator mediator)
    {
        this.Mediator = mediator;
    }
}
