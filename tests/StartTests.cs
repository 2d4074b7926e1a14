using Xunit;
using UnityEngine;
using TallenorCommon.DressOrganization;

public class StartTests
{
    [Fact]
    public void TheStartJoinsTheSingletonsAndDressesTheCharacter()
    {
        GameMainController tController = TestWorld.Start();
        EngineHost.Frames(30);

        Assert.Equal(GameSceneId.Cover, tController.CurSceneId);
        Assert.True(tController.SceneSwitchTransitionFinished);
        Assert.Equal(1, GameData.SharedData.SessionNumber);
        Assert.True(TallenorDressController.SharedController.AllBasicDressPrepareIsReady);
        Assert.NotNull(GameFaceController.SharedController);
        Assert.NotNull(GameMakeupController.SharedController);
    }
}
