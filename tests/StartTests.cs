/*
 * Checks a first start on a fresh engine: after thirty frames the cover scene is shown with its
 * transition done, the session count is one, dressing is prepared and the face and makeup
 * singletons exist; a restart then keeps the stored record.
 */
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

        // The record is kept for the next start.
        UserGroup tGroup = GameData.SharedData.Group;
        // Passing false skips PlayerPrefs.DeleteAll in TestWorld.Restart, so the stored session
        // count and group carry over.
        TestWorld.Restart(false);
        Assert.Equal(2, GameData.SharedData.SessionNumber);
        Assert.Equal(tGroup, GameData.SharedData.Group);
    }
}
