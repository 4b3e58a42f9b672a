/*
 * Builds three PvP prefab assets in code: each helper creates a prefab object, adds child objects
 * for its parts, and stores those parts in the component's private serialized fields through
 * SerializedFields.Set, so the component finds them set as a saved prefab would carry them. Every
 * text the banners and the end menu show comes from Label, which makes a UI child holding both a
 * Text and a TextV2.
 */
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
        var battleGui = gui.AddComponent<PVPBattleGui>();
        var start = UIChild(gui, "StartBanner");
        var result = UIChild(gui, "ResultBanner");
        // The result banner is made inactive, so a copy of this prefab starts with only the start
        // banner showing.
        result.SetActive(false);
        SerializedFields.Set(battleGui, "startBanner", start);
        SerializedFields.Set(battleGui, "startText", Label(start, "Text"));
        SerializedFields.Set(battleGui, "resultBanner", result);
        SerializedFields.Set(battleGui, "resultText", Label(result, "Text"));
        return battleGui;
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
        var endMenu = menu.AddComponent<EndPVPBattleMenu>();
        SerializedFields.Set(endMenu, "resultText", Label(menu, "Result"));
        var button = UIChild(menu, "Continue");
        button.AddComponent<Image>();
        SerializedFields.Set(endMenu, "buttonContinue", button.AddComponent<Button>());
        return endMenu;
    }

    /// <summary>
    /// Text goes on first and the TextV2 is what gets returned, so callers wire the TextV2 into the
    /// menu's or banner's fields.
    /// </summary>
    private static TextV2 Label(GameObject parent, string name)
    {
        var label = UIChild(parent, name);
        label.AddComponent<Text>();
        return label.AddComponent<TextV2>();
    }
}
