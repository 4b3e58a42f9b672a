using UnityEngine;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// The PvP prefabs that the battle scene wires: the banners, the bus presenter and the end menu.
/// </summary>
public static class PvpObjects
{
    public static PVPBattleGui BattleGuiPrefab()
    {
        var gui = Prefabs.Create("PVPBattleGui");
        gui.AddComponent<RectTransform>();
        var component = gui.AddComponent<PVPBattleGui>();
        var start = UIChild(gui, "StartBanner");
        var result = UIChild(gui, "ResultBanner");
        result.SetActive(false);
        SerializedFields.Set(component, "startBanner", start);
        SerializedFields.Set(component, "startText", Label(start, "Text"));
        SerializedFields.Set(component, "resultBanner", result);
        SerializedFields.Set(component, "resultText", Label(result, "Text"));
        return component;
    }

    public static BusPresenter BusPresenterPrefab()
    {
        var bus = Prefabs.Create("BusPresenter");
        var body = PrefabChild(bus, "Body");
        var renderer = body.AddComponent<SpriteRenderer>();
        renderer.sprite = Sprite.Blank("bus_body", 3f, 1.5f);
        var presenter = bus.AddComponent<BusPresenter>();
        SerializedFields.Set(presenter, "body", renderer);
        return presenter;
    }

    public static EndPVPBattleMenu EndMenuPrefab()
    {
        var menu = Prefabs.Create("EndPVPBattleMenu");
        menu.AddComponent<RectTransform>();
        var component = menu.AddComponent<EndPVPBattleMenu>();
        SerializedFields.Set(component, "resultText", Label(menu, "Result"));
        var button = UIChild(menu, "Continue");
        button.AddComponent<Image>();
        SerializedFields.Set(component, "buttonContinue", button.AddComponent<Button>());
        return component;
    }

    private static TextV2 Label(GameObject parent, string name)
    {
        var label = UIChild(parent, name);
        label.AddComponent<Text>();
        return label.AddComponent<TextV2>();
    }
}
