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
}
