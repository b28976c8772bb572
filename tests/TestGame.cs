using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the tests share: the engine reset, a fresh data folder with the shipped expansion unpacked,
/// the content loaded through AppModel.AppInit, and the scene's serialized fields set by name.
/// </summary>
public static class TestGame
{
    private const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

    private class NullLoader : ILoader
    {
        public float intervalProgress { get; set; }
        public void IncrementInterval() { }
        public void Reset() { }
    }

    /// <summary>
    /// Stands in for what only the Main scene holds: the HUD and the screen stack. It records the
    /// screens asked for.
    /// </summary>
    public class SceneUI : IAppUI, IMainGuiManager, IScreensManager
    {
        public readonly List<string> ScreensAsked = new List<string>();

        public IScreensManager ScreensManager { get { return this; } }
        public IMainGuiManager MainGuiManager { get { return this; } }
        public ISlideMenu SlideMenu { get { return null; } }
        public BackgroundButton BackgroundButton { get { return null; } }
        public LevelUpBottomPanel LevelUpPanel { get; set; }
        public void ShowHint() { }
        public bool IsHintOnScreen { get { return false; } }

        public event Action ClientProfileButtonClicked { add { } remove { } }
        public void UpdateGUI() { }
        public void ShowScreenByIndex(int index) { }
        public void OnChangeScreen(GenericScreen objectSlideTo) { }
        public bool IsActive { get; set; }
        public void UpdateGUIVisibility(bool showBack, bool showHint, bool showGoods, bool showExp, string title) { }
        public void SetRemainingScratchTime(double secondsLeft) { }
        public void PlayTimerAnimation(bool play) { }
        public bool IsClientProfileButtonVisible { get; set; }
        public void ShowTimer() { }
        public void HideTimer() { }
        public Vector2 CashPosition { get { return Vector2.zero; } }
        public Vector2 GcPosition { get { return Vector2.zero; } }
        public Vector2 SpPosition { get { return Vector2.zero; } }

        public event Action<GenericScreenBase> ScreenFocused { add { } remove { } }
        public event Action<GenericScreen> onScreenUnfocused { add { } remove { } }
        public bool IsBetweenScreens { get { return false; } }
        public GameObject PopupScreen { get { return null; } }
        public bool IsSwipeAllowed { get { return false; } }
        public GenericScreen CreateScreen(string screenId) { ScreensAsked.Add(screenId); return null; }
        public GenericScreen GetCurrentScreen() { return null; }
        public GenericScreen GetScreenByIndex(int index, bool fromEnd = false) { return null; }
        public void DestroyPreviousScreens(int count = 1) { }
        public void BackScreen(bool isCanceled = false) { }
        public GenericScreenBase CreateScreenPopup(string screenId) { ScreensAsked.Add(screenId); return null; }
        public void DestroyScreenPopup() { }
        public void HideContentScreenToLeftAndDestroy() { }
        public bool IsScreensInStack() { return false; }
    }

    /// <summary>
    /// Loads the content, then gives App the game's own AppController, started as App.Awake starts
    /// it, and the scene stand-in above as its UI.
    /// </summary>
    public static SceneUI LoadWithApp()
    {
        // The controllers of earlier tests leave the static billing events, and paid products stay
        // paid: both are dropped first.
        foreach (string e in new[] { "PurchaseSucceeded", "PurchaseFailed", "PurchaseCanceled", "PurchaseRefunded",
            "RestorePurchasesSucceed", "RestorePurchasesFailed" })
        {
            Set(typeof(InAppPurchaseController), e, null);
        }
        Get<HashSet<string>>(typeof(BillingStore), "_paid").Clear();
        Load();
        AppModel.Instance.StartSession();
        AppController controller = new AppController(
            new GameObject("ScratchToWin").AddComponent<ScratchToWinController>(),
            new GameObject("OfferWall").AddComponent<OfferWallController>());
        SceneUI ui = new SceneUI();
        typeof(App).GetProperty("Controller").SetValue(null, controller);
        typeof(App).GetProperty("UI").SetValue(null, ui);
        controller.SwrveController.Start(new GameObject("Swrve").AddComponent<SwrveComponent>());
        controller.FlurryController.StartSession();
        return ui;
    }

    public static AppModel Load(bool freshData = true)
    {
        EngineLoop.Reset();
        typeof(BasicPopup).GetProperty("CurrentPopup").SetValue(null, null);
        if (freshData)
        {
            string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "Expansion"), data);
            Application.persistentDataPath = data;
        }
        IEnumerator init = AppModel.Instance.AppInit(new NullLoader());
        while (init.MoveNext())
        {
        }
        return AppModel.Instance;
    }

    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    /// <summary>An inactive object whose fields are set before Awake, as a scene loads it.</summary>
    public static T Create<T>(params object[] fieldsAndValues) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            Set(component, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        }
        go.SetActive(true);
        return component;
    }

    // A prefab sits under an inactive holder, so it never wakes; its copies do.
    public static T Prefab<T>(params object[] fieldsAndValues) where T : Component
    {
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.parent = holder.transform;
        T prefab = go.AddComponent<T>();
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            Set(prefab, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        }
        return prefab;
    }

    public static DesignedClothesItem Design(string name = "Piece", string model = "Classic Shift Dress")
    {
        return AppModel.Instance.PortfolioManager.CreateDesignedClothesItem(name, Guid.NewGuid().ToString(),
            AppModel.Instance.ClothesModelManager.GetModelByName(model, false));
    }

    /// <summary>Presses a button of the popup on top (OK unless another is named), as the player would.</summary>
    public static void PressOk(string action = "_okAction")
    {
        Popup popup = (Popup)BasicPopup.CurrentPopup;
        Send(popup, "Press", Get<Action>(popup, action));
    }

    /// <summary>Calls a method or engine message at any access level; a type calls a static one.</summary>
    public static object Send(object target, string method, params object[] args)
    {
        Type type = target as Type ?? target.GetType();
        return type.GetMethod(method, AnyField).Invoke(target is Type ? null : target, args);
    }

    public static void Click(Button button)
    {
        typeof(Button).GetMethod("FireClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, null);
    }

    public static void Set(object target, string field, object value)
    {
        Field(target, field).SetValue(target is Type ? null : target, value);
    }

    public static T Get<T>(object target, string field)
    {
        return (T)Field(target, field).GetValue(target is Type ? null : target);
    }

    private static FieldInfo Field(object target, string field)
    {
        FieldInfo info = null;
        for (Type t = target as Type ?? target.GetType(); info == null; t = t.BaseType)
        {
            info = t.GetField(field, AnyField);
        }
        return info;
    }
}
