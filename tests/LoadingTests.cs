using System.IO;
using UnityEngine;
using Xunit;

public class LoadingTests
{
    [Fact]
    public void ShippedContentLoadsForANewPlayerAndAgainOverItsSave()
    {
        AppModel model = TestGame.Load();
        Assert.Equal(0, Debug.ExceptionCount);
        Assert.Equal(1, model.PlayerProgress.Level);
        Assert.NotEmpty(model.ClientsManager.GetRequests());
        Assert.Equal(3, model.GoalsManager.CurrentGoals.Count);

        model.Serialize();
        Assert.True(File.Exists(DiskTools.SaveDataPath));
        TestGame.Load(freshData: false);
        Assert.Equal(0, Debug.ExceptionCount);
        Assert.False(model.SerializationError);
    }

    [Fact]
    public void AGarbledContentFileIsOnlyLoggedAndLoadingGoesOn()
    {
        TestGame.Load();
        File.WriteAllText(DiskTools.AppDataPath + "Storefront1.0/content1.0decorations.plist.txt", "<plist><dict>");
        AppModel model = TestGame.Load(freshData: false);
        Assert.Equal(1, Debug.ExceptionCount);
        Assert.Empty(model.DecorationsManager.GetEditableDecorations());
        Assert.NotEmpty(model.MaterialsManager.GetEditableMaterials());
        Assert.NotEmpty(model.ClientsManager.GetRequests());
        Assert.Equal(3, model.GoalsManager.CurrentGoals.Count);
    }
}
