using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "Battle" scene: the camera and the HUD canvas with the battle fade.
/// </summary>
public static class BattleScene
{
    public static void Build()
    {
        var camera = SceneObjects.Create("Main Camera");
        camera.tag = "MainCamera";
        var cameraComponent = camera.AddComponent<Camera>();
        cameraComponent.orthographic = true;
        cameraComponent.orthographicSize = 384;
        camera.AddComponent<CameraController>();

        var canvas = SceneObjects.Create("CanvasHUD", null, typeof(RectTransform), typeof(Canvas));
        var fade = SceneObjects.Create("Fade", canvas.transform, typeof(RectTransform), typeof(RawImage));
        fade.GetComponent<RawImage>().color = Color.black;
        SerializedFields.Set(fade.AddComponent<BattleFadeController>(), "fadeDuration", 0.5f);

        SceneObjects.Activate();
    }
}
