/*
 * Abstract view component whose subclasses implement the show and hide variants and reach the
 * serialized PVPMenu through it as an IViewMediator.
 */
using UnityEngine;

public abstract class ViewColleague : MonoBehaviour
{
    [SerializeField]
    private PVPMenu mediator;

    public abstract void Show();
    public abstract void Hide();
    public abstract void Show(float duration);
    public abstract void Hide(float duration);

    protected IViewMediator Mediator
    {
        get
        {
            return this.mediator;
        }
    }
}
