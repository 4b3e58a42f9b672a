using UnityEngine;

/// <summary>
/// Base of a scene's root controller: holds the scene's menus, main camera and HUD canvas.
/// </summary>
public class SceneController : MonoBehaviour
{
    [SerializeField] private MenuManager menuManager;
    [SerializeField] private Camera mainCamera;
    [SerializeField] private Canvas canvasHUD;

    public MenuManager MenuManager
    {
        get { return menuManager; }
    }

    public Camera MainCamera
    {
        get { return mainCamera; }
    }

    public Canvas CanvasHUD
    {
        get { return canvasHUD; }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
