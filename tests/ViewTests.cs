using Tween;
using Xunit;

public class ViewTests
{
    [Fact]
    public void BackIsRefusedWhileATweenRunsElseClosesTheScreen()
    {
        TestGame.LoadWithApp();
        ListScreen screen = TestGame.Create<ListScreen>("_listModel", new LayeredList());
        int closed = 0;
        screen.onClosedByBack += () => closed++;

        MyTween.AddFloatTween(v => { }, EasingType.Linear, 0.5f, 0f, 1f, screen);
        Assert.False(screen.Back());
        Assert.Equal(0, closed);
        MyTween.CancelTweensByToken(screen);
        Assert.True(screen.Back());
        Assert.Equal(1, closed);
    }
}
