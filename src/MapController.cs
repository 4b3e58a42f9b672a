using System.Collections;
using UnityEngine;

/// <summary>
/// The map screen: its HUD canvas, the black camera that debug panels show over it, and the
/// discount cycle, processed while the map is open.
/// </summary>
public class MapController : MonoBehaviour
{
    private const float DiscountsProcessInterval = 1f;

    [SerializeField] private Canvas canvasHUD;
    [SerializeField] private GameObject mapUI;
    [SerializeField] private Camera blackCamera;

    public static MapController Instance { get; private set; }

    public Canvas CanvasHUD
    {
        get { return canvasHUD; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private IEnumerator Start()
    {
        // Discounts need the save and the web config.
        yield return new WaitUntil(() => SaveGame.SaveGameService.Instance.IsLoaded && DiscountsManager.Instance.SequenceStart != null);
        while (true)
        {
            DiscountsManager.Instance.ProcessDiscounts();
            DiscountsManager.Instance.ProcessValuePack();
            yield return new WaitForSecondsRealtime(DiscountsProcessInterval);
        }
    }

    public void ToggleUI(MapUIStates state)
    {
        mapUI.SetActive(state == MapUIStates.Default);
        blackCamera.gameObject.SetActive(state == MapUIStates.BlackCamera);
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public enum MapUIStates
    {
        Default,
        BlackCamera
    }
}
