/*
 * Builds the ad-break scene in code: an orthographic main camera, a HUD canvas holding the menu
 * and its message text, and a controller object whose fields are set by name to the camera, canvas
 * and menu. SceneObjects.Activate is called last, once every object exists.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "AdBreak" scene: the camera, and the HUD canvas with the break menu, which the scene's
/// controller shows.
/// </summary>
public static class AdBreakScene
{
    public static void Build()
    {
        var camera = SceneObjects.Create("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;

        var canvas = SceneObjects.Create("CanvasHUD", null, typeof(RectTransform), typeof(Canvas));
        var menu = SceneObjects.Create("AdBreakMenu", canvas.transform, typeof(RectTransform));
        // Starts inactive; nothing here turns it on, and the controller only receives it through
        // its adBreakMenu field.
        menu.SetActive(false);
        var message = SceneObjects.Create("Message", menu.transform, typeof(RectTransform), typeof(Text));
        var adBreakMenu = menu.AddComponent<AdBreakMenu>();
        SerializedFields.Set(adBreakMenu, "messageText", message.AddComponent<TextV2>());

        var controller = SceneObjects.Create("AdBreakSceneController").AddComponent<AdBreakSceneController>();
        SerializedFields.Set(controller, "adBreakMenu", adBreakMenu);
        SerializedFields.Set(controller, "mainCamera", camera.GetComponent<Camera>());
        SerializedFields.Set(controller, "canvasHUD", canvas.GetComponent<Canvas>());

        SceneObjects.Activate();
    }
}
