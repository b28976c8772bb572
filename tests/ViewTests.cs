/*
 * Checks two ListScreen behaviours that depend on MyTween's per-token tracking. The first: Back is
 * refused while a tween keyed to the screen runs. The second: a selection in a
 * Boutique_PortfolioForSale list, whose production list is already gone, registers no new tween
 * token.
 */
using Tween;
using UnityEngine;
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

        // The tween is keyed to the screen, and cancelling by that same token is what lets Back
        // succeed.
        MyTween.AddFloatTween(v => { }, EasingType.Linear, 0.5f, 0f, 1f, screen);
        Assert.False(screen.Back());
        Assert.Equal(0, closed);
        MyTween.CancelTweensByToken(screen);
        // With no tween left, Back closes the screen and onClosedByBack fires exactly once.
        Assert.True(screen.Back());
        Assert.Equal(1, closed);
    }

    [Fact]
    public void OnceAProductionLevelIsPickedATapOnAnotherDesignMovesNoList()
    {
        TestGame.LoadWithApp();
        LayeredList list = new LayeredList();
        list.Categories.Add(new LayeredListCategory { Items = { new LayeredListItem() } });
        Grid grid = TestGame.Create<Grid>();
        new GameObject("ListItem_0").transform.parent = grid.transform;
        DragScrollView production = TestGame.Create<DragScrollView>();
        ListScreen screen = TestGame.Create<ListScreen>("_listModel", list, "_currentListScreenType", ListScreenType.Boutique_PortfolioForSale,
            "_currentCategoryIndex", 0, "_elementGrid", grid, "_elementsDraggableList", TestGame.Create<DragScrollView>(),
            "_categoriesDraggableList", TestGame.Create<DragScrollView>(), "_productionDraggableList", production,
            "_productionPositionDummy", new GameObject("dummy").transform, "_productionLevelsPointer", new GameObject("pointer"));
        // The list is destroyed once its hide tween ends after the pick.
        Object.DestroyImmediate(production.gameObject);
        // Equal token counts before and after the tap show that the selection registered no tween.
        int tweens = MyTween.TokenCount;
        screen.SelectModelCallback(grid.transform.GetChild(0).gameObject.AddComponent<Button>());
        Assert.Equal(tweens, MyTween.TokenCount);
    }
}
