/*
 * Opens the ad break menu when the scene starts and loads the Map scene once the menu closes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdBreakSceneController : SceneController
{
    [SerializeField] private AdBreakMenu adBreakMenu;

	protected override void Awake ()
    {
        base.Awake();
        adBreakMenu.gameObject.SetActive(true);
        adBreakMenu.MenuClosed += OnAdBreakMenuClosed;
        adBreakMenu.ShowMenu();
	}
    
    private void OnAdBreakMenuClosed()
    {
        SceneSwitcher.Instance.LoadScene("Map", null, true);
    }
}
