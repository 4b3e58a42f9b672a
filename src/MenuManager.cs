/*
 * Keeps the shown menus as a stack in shownMenus, with the last entry on top, and caches every
 * instantiated menu in menus. Present with HideAllMenus hides the shown menus and keeps each one's
 * type and restore action in savedMenus. These menus come back once a closed menu leaves the stack
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows the scene's menus by class, one over another, and holds the HUD bars.
/// Menus are prefabs; each is instantiated under this object the first time it is shown.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public enum PresentMenuOptions
    {
        None,
        HideAllMenus
    }

    [SerializeField] private List<CommonMenu> menuPrefabs = new List<CommonMenu>();
    [SerializeField] private ResourceBar waterBar;
    [SerializeField] private ResourceBar rageBar;
    [SerializeField] private RectTransform staminaBar;
    [SerializeField] private RectTransform coinsBar;
    [SerializeField] private ZombiesCounter zombiesCounter;
    [SerializeField] private FlyingMoney flyingMoney;

    private readonly List<CommonMenu> menus = new List<CommonMenu>();
    private readonly List<CommonMenu> shownMenus = new List<CommonMenu>();
    /// <summary>
    /// Each entry is a hidden menu's type and its restore action, in the order the menus were
    /// hidden: with A under B, it holds A and then B.
    /// </summary>
    private readonly List<KeyValuePair<Type, Action<CommonMenu>>> savedMenus = new List<KeyValuePair<Type, Action<CommonMenu>>>();

    public static MenuManager Instance { get; private set; }

    public ResourceBar WaterBar
    {
        get { return waterBar; }
    }

    public ResourceBar RageBar
    {
        get { return rageBar; }
    }

    public RectTransform StaminaBar
    {
        get { return staminaBar; }
    }

    public RectTransform CoinsBar
    {
        get { return coinsBar; }
    }

    public ZombiesCounter ZombiesCounter
    {
        get { return zombiesCounter; }
    }

    public FlyingMoney FlyingMoney
    {
        get { return flyingMoney; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(Instance, this))
            Instance = null;
    }

    public T Show<T>(Action<T> initializer = null) where T : CommonMenu
    {
        // The typed initializer is wrapped in an untyped action, and GetMenu matches the exact
        // type, so the casts to T hold.
        return (T)Show(typeof(T), m =>
        {
            if (initializer != null)
                initializer((T)m);
        });
    }

    public CommonMenu Show(Type menuType)
    {
        return Show(menuType, null);
    }

    /// <summary>
    /// Shows the menu over the others; with HideAllMenus the shown menus are hidden first and come
    /// back, as they saved their state, when this one closes.
    /// </summary>
    public T Present<T>(Action<T> initializer, PresentMenuOptions options = PresentMenuOptions.None) where T : CommonMenu
    {
        if (options == PresentMenuOptions.HideAllMenus)
        {
            // Walks a copy, starting at the bottom of the stack, because Hide removes entries from
            // shownMenus.
            foreach (CommonMenu shown in shownMenus.ToArray())
            {
                Action<CommonMenu> restore;
                Action<CommonMenu> afterPresent;
                bool stopSaving;
                shown.SaveState(out restore, out afterPresent, out stopSaving);
                savedMenus.Add(new KeyValuePair<Type, Action<CommonMenu>>(shown.GetType(), restore));
                Hide(shown);
                // A menu can stop the sweep: that menu and the ones below it are hidden and saved,
                // and the ones above it stay shown.
                if (stopSaving)
                    break;
            }
        }

        return Show(initializer);
    }

    public bool IsShown<T>() where T : CommonMenu
    {
        return shownMenus.Any(m => m is T);
    }

    private CommonMenu Show(Type menuType, Action<CommonMenu> initializer)
    {
        CommonMenu menu = GetMenu(menuType);
        if (initializer != null)
            initializer(menu);
        // Remove and then Add moves an already shown menu to the top instead of listing it twice.
        shownMenus.Remove(menu);
        shownMenus.Add(menu);
        // Keeps the draw order matching the list, since the last sibling in the UI renders over
        // the rest.
        menu.transform.SetAsLastSibling();
        menu.Show();
        Debug.Log("MenuManager: show " + menuType.Name);
        return menu;
    }

    private void Hide(CommonMenu menu)
    {
        // A menu that is not in the stack is ignored, so closing it twice hides it only once.
        if (!shownMenus.Remove(menu))
            return;

        menu.Hide();
    }

    private void OnMenuClosed(CommonMenu menu)
    {
        Hide(menu);
        if (shownMenus.Count == 0 && savedMenus.Count > 0)
        {
            // The list is copied and cleared before the replay, so it is empty again while the
            // menus come back.
            var saved = savedMenus.ToArray();
            savedMenus.Clear();
            // Replayed newest first: saved A and B are shown as B and then A, each with its
            // restore action as the initializer.
            foreach (var pair in saved.Reverse())
                Show(pair.Key, pair.Value);
        }
    }

    private CommonMenu GetMenu(Type menuType)
    {
        // One instance per exact type, reused on later shows.
        CommonMenu menu = menus.FirstOrDefault(m => m.GetType() == menuType);
        if (menu != null)
            return menu;

        CommonMenu prefab = menuPrefabs.FirstOrDefault(m => m.GetType() == menuType);
        if (prefab == null)
            throw new InvalidOperationException("No menu " + menuType.Name + " in this scene");

        menu = Instantiate(prefab, transform, false);
        menu.name = menuType.Name;
        // The handler captures this instance, so its close reaches OnMenuClosed with the right
        // menu.
        menu.MenuClosed += () => OnMenuClosed(menu);
        menus.Add(menu);
        return menu;
    }
}
