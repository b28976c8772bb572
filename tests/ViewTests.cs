using System;
using System.Collections.Generic;
using Tween;
using UnityEngine;
using Xunit;

public class ViewTests
{
    [Fact]
    public void FocusPrefocusesPutsTheButtonsOnScreenAndTellsListeners()
    {
        TestGame.LoadWithApp();
        MarketScreen screen = TestGame.Create<MarketScreen>();
        Button button = new GameObject("button").AddComponent<Button>();
        button.transform.parent = screen.transform;
        List<GenericScreen> focused = new List<GenericScreen>();
        Action<GenericScreen> onFocused = focused.Add;
        GenericScreen.Focused += onFocused;
        try
        {
            screen.Focus();
            Assert.True(TestGame.Get<bool>(screen, "_wasPrefocused"));
            screen.OnLostFocus();
            Assert.False(TestGame.Get<bool>(screen, "_wasPrefocused"));
            Assert.False(button.enabled);
            screen.Focus();
            Assert.True(TestGame.Get<bool>(screen, "_wasPrefocused"));
            Assert.True(button.enabled);
            Assert.Equal(new GenericScreen[] { screen, screen }, focused);
        }
        finally
        {
            GenericScreen.Focused -= onFocused;
        }
    }

    [Fact]
    public void BackIsRefusedWhileATweenRunsElseClosesTheScreen()
    {
        TestGame.LoadWithApp();
        ListScreen screen = TestGame.Create<ListScreen>("_listModel", new LayeredList());
        int closed = 0;
        screen.onClosedByBack += () => closed++;
        Assert.True(new MarketScreen().CanGoBack);
        Assert.False(new MainMenuScreen().CanGoBack);

        MyTween.AddFloatTween(v => { }, EasingType.Linear, 0.5f, 0f, 1f, screen);
        Assert.False(screen.Back());
        Assert.Equal(0, closed);
        MyTween.CancelTweensByToken(screen);
        Assert.True(screen.Back());
        Assert.Equal(1, closed);
    }

    [Fact]
    public void PopupButtonsCallTheirActionsAndTheOneBelowComesBack()
    {
        EngineLoop.Reset();
        BasicPopup before = BasicPopup.CurrentPopup;
        int ok = 0, canceled = 0, warned = 0;
        Popup warning = Popup.ShowWarning("Note", "m", "", () => warned++);
        Popup question = Popup.Show("Ask", "m", "No", "Yes", () => canceled++, () => ok++);
        Assert.Same(question, BasicPopup.CurrentPopup);

        TestGame.PressOk();
        Assert.Equal(1, ok);
        Assert.Equal(0, canceled);
        Assert.Same(warning, BasicPopup.CurrentPopup);

        Popup.ShowWarning("Other", "m", "", null, closeOthers: true);
        Assert.Equal(1, warned);
        BasicPopup.CurrentPopup.Close();
        Assert.Same(before, BasicPopup.CurrentPopup);
        Assert.Equal(0, canceled);
    }
}
