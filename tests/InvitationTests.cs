/*
 * These tests drive the invitation popup and a few small UI components frame by frame through
 * EngineHost. GameInvitationPresent runs a coroutine that waits for the screen to be free of other
 * popups and shows a copy of a popup prefab under ScreenRootTrans. It then reports the button that
 * closed the popup through a callback and adds the given count to InvitationRemainingTimes. The
 * popup is built in code: a transition player with appear and disappear clips, an auto controller
 * child, and three buttons, each named after its GameButtonId. Shown finds the live popup through
 * its transition player. The remaining tests each build one component, change its input, and check
 * its output after a frame.
 */
using System;
using Xunit;
using UnityEngine;
using TallenorCommon.GlobalCommon;

public class InvitationTests
{
    [Fact]
    public void ThePopupReportsTheClickAddsTheCreditsAndFliesToTheTip()
    {
        GameMainController tMain = TestWorld.Start();
        // Thirty frames let the start-up settle before any popup is presented.
        EngineHost.Frames(30);
        GameData tData = GameData.SharedData;
        GameObject tPrefab = NewPopupPrefab();
        object tPicked = null;
        // tPicked is an object, so null means the callback has not run yet, while
        // GameButtonId.None still counts as a result.
        Action<GameButtonId> tOnClosed = pId => tPicked = pId;

        // An activity: the button shows its pressed sprite, a click while appearing is ignored.
        Present(tPrefab, 2, tOnClosed);
        EngineHost.Frames(2);
        TallenorUITransitionPlayer tPanel = Shown(tMain);
        // While the popup is appearing, the popup flag and the mask collider are on, but IsShowed
        // is still false.
        Assert.True(tMain.ScreenPopupIsShowing && tMain.MainScreenMask.ColliderEnabled && !tPanel.IsShowed);
        Assert.Equal(PopupMessageTypes.Invitation, tPanel.GetComponentInChildren<GameUiInvitationAutoController>().PopupMessageType);
        GameObject tMakeup = tPanel.transform.Find("Invitation_Makeup").gameObject;
        // This click arrives before IsShowed, so it is ignored; the Makeup result reported later
        // comes from the press and release that follow.
        UICamera.Click(tMakeup);
        Assert.True(EngineHost.RunUntil(() => tPanel.IsShowed, 30));
        UICamera.Press(tMakeup, Vector2.zero);
        Assert.Equal("down", tMakeup.GetComponent<UISprite>().spriteName);
        UICamera.Release(tMakeup, Vector2.zero);
        Assert.Equal("up", tMakeup.GetComponent<UISprite>().spriteName);
        EngineHost.Frame();
        tPanel.transform.localScale = Vector3.one * 0.5f;
        EngineHost.Frame();
        // With the scale halved, the test expects half of the (200, -100) target passed by
        // Present, while z keeps the prefab's value of 5.
        Assert.Equal(new Vector3(100, -50, 5), tPanel.transform.localPosition);
        Assert.True(EngineHost.RunUntil(() => tPicked != null, 60));
        Assert.Equal(GameButtonId.Invitation_Makeup, tPicked);
        // InvitationRemainingTimes started at 0, and closing added the 2 passed to Present.
        Assert.Equal(2, tData.InvitationRemainingTimes);
        // The popup flag and mask collider are already cleared by the time the callback has run.
        Assert.False(tMain.ScreenPopupIsShowing || tMain.MainScreenMask.ColliderEnabled);
        EngineHost.Frame();
        Assert.Null(Shown(tMain));
        // One frame later both the popup and its presenter are gone.
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameInvitationPresent>());

        // Close, after waiting for another popup to clear.
        tPicked = null;
        // A raised popup flag stands in for another popup, so the invitation has to wait.
        tMain.ScreenPopupIsShowing = true;
        Present(tPrefab, 1, tOnClosed);
        EngineHost.Frames(5);
        Assert.Null(Shown(tMain));
        // The back key is not for a queued invitation.
        TestWorld.AssertNothingThrown(delegate
        {
            // Escape pressed while the invitation is only queued must not throw, and it must not
            // close the invitation; the later Close is what reports None and adds 1.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Frame();
        });
        tMain.ScreenPopupIsShowing = false;
        Assert.True(EngineHost.RunUntil(() => Shown(tMain) != null && Shown(tMain).IsShowed, 30));
        UICamera.Click(Shown(tMain).transform.Find("Invitation_Close").gameObject);
        Assert.True(EngineHost.RunUntil(() => tPicked != null, 60));
        Assert.Equal(GameButtonId.None, tPicked);
        // This adds 1 to the earlier 2, giving 3.
        Assert.Equal(3, tData.InvitationRemainingTimes);

        // The back key.
        tPicked = null;
        Present(tPrefab, 1, tOnClosed);
        Assert.True(EngineHost.RunUntil(() => Shown(tMain) != null && Shown(tMain).IsShowed, 30));
        EngineHost.PressKey(KeyCode.Escape);
        Assert.True(EngineHost.RunUntil(() => tPicked != null, 60));
        Assert.Equal(GameButtonId.None, tPicked);
        Assert.Equal(4, tData.InvitationRemainingTimes);

        // No credits: no popup, the callback still comes.
        tPicked = null;
        Present(tPrefab, 0, tOnClosed);
        // The wait also stops if a popup appears or the flag is raised, so the asserts that follow
        // catch a wrong popup instead of timing out.
        Assert.True(EngineHost.RunUntil(() => tPicked != null || Shown(tMain) != null || tMain.ScreenPopupIsShowing, 30));
        Assert.Equal(GameButtonId.None, tPicked);
        // With a count of 0 nothing is added, and the total stays at 4.
        Assert.Equal(4, tData.InvitationRemainingTimes);
    }

    [Fact]
    public void AFirstRunPresentsTheInvitationOnTheMapOnceADayAndTheStageEntersTheDance()
    {
        GameMainController tMain = TestWorld.Start();
        DanceTests.PrepareDance(3);
        // The map loads the popup under this resource name, so the built prefab is registered in
        // its place.
        EngineHost.RegisterResource("common_invitation_popup", NewPopupPrefab());
        GameData tData = GameData.SharedData;
        Assert.Equal(0, tData.InvitationRemainingTimes);

        tMain.EnterGameScene(GameSceneId.Map);
        Assert.True(EngineHost.RunUntil(() => Shown(tMain) != null && Shown(tMain).IsShowed, 60));
        UICamera.Click(Shown(tMain).transform.Find("Invitation_Stage").gameObject);
        Assert.True(EngineHost.RunUntil(() => tMain.CurSceneId == GameSceneId.Dance, 60));
        // Entering the dance through the Stage button still adds the 1 credit.
        Assert.Equal(1, tData.InvitationRemainingTimes);
        Assert.True(EngineHost.RunUntil(() => DanceTests.L("UI Panel - Popup DanceHardSelect_Tutorial") != null
            && DanceTests.L("UI Panel - Popup DanceHardSelect_Tutorial").activeSelf, 150));
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameSceneLockMask>());

        tMain.EnterGameScene(GameSceneId.Map);
        Assert.True(EngineHost.RunUntil(() => tMain.CurSceneId == GameSceneId.Map && tMain.SceneSwitchTransitionFinished, 60));
        EngineHost.Frames(30);
        // On the second visit to the map that day, no presenter is created even after 30 frames.
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameInvitationPresent>());
    }

    [Fact]
    public void ThePhotoGridSizesItsFrameToTheScreenAtTheRootsHeight()
    {
        GameMainController tMain = TestWorld.Start();
        EngineHost.SetScreen(1920, 1080);
        tMain.SceneUIRootTrans.GetComponent<UIRoot>().manualHeight = 768;
        GamePhotoGrid tGrid = TallenorGlobalDefs.AddChild(tMain.SceneUIRootTrans.gameObject, "Grid", null).AddComponent<GamePhotoGrid>();
        UISprite[] tSprites = new UISprite[8];
        for (int tI = 0; tI < 8; tI++)
        {
            tSprites[tI] = TallenorGlobalDefs.AddChild(tGrid.gameObject, "Sprite", null).AddComponent<UISprite>();
        }
        tGrid.mShadowLeft = tSprites[0];
        tGrid.mShadowRight = tSprites[1];
        tGrid.mShadowTop = tSprites[2];
        tGrid.mShadowBottom = tSprites[3];
        tGrid.mLineLeft = tSprites[4];
        tGrid.mLineRight = tSprites[5];
        tGrid.mLineTop = tSprites[6];
        tGrid.mLineBottom = tSprites[7];
        EngineHost.Frame();
        // The frame sizes are checked after the screen changes to 1280 × 720.
        EngineHost.SetScreen(1280, 720);

        // The loop checks shadows at indexes 0 to 3 and lines at indexes 4 to 7: left and right
        // take the height, top and bottom take the width.
        for (int tI = 0; tI < 8; tI += 4)
        {
            Assert.Equal(768, tSprites[tI].height);
            Assert.Equal(768, tSprites[tI + 1].height);
            // The width is 768 × 1280 / 720 ≈ 1365.3, expected as 1365.
            Assert.Equal(1365, tSprites[tI + 2].width);
            Assert.Equal(1365, tSprites[tI + 3].width);
        }
        // The grid lines divide the frame into thirds: 1365 / 6 and 768 / 6 from the centre.
        Assert.Equal(new[] { -227f, 227f, -128f, 128f }, new[] { tSprites[4].transform.localPosition.x, tSprites[5].transform.localPosition.x,
            tSprites[6].transform.localPosition.y, tSprites[7].transform.localPosition.y });
    }

    [Fact]
    public void TheBridePictureFollowsThePlayerType()
    {
        TestWorld.Start();
        Texture2D tAnna = new Texture2D(64, 32);
        Texture2D tBella = new Texture2D(16, 8);
        GameObject tGo = new GameObject("Bride");
        UITexture tTexture = tGo.AddComponent<UITexture>();
        tGo.AddComponent<DanceScorePanelSelectBride>().gBridePhotos = new DanceBrideTypetoPhoto[]
        {
            new DanceBrideTypetoPhoto { gType = GamePlayerTypes.Face1, gTex = tAnna, gPos = new Vector3(10, 20, 0) },
            new DanceBrideTypetoPhoto { gType = GamePlayerTypes.Face2, gTex = tBella, gPos = new Vector3(-30, 5, 0) },
        };
        GameData.SharedData.CurrentPlayerType = GamePlayerTypes.Face1;
        EngineHost.Frame();
        Assert.Same(tAnna, tTexture.mainTexture);
        Assert.Equal(64, tTexture.width);
        Assert.Equal(new Vector3(10, 20, 0), tGo.transform.localPosition);

        GameData.SharedData.CurrentPlayerType = GamePlayerTypes.Face2;
        EngineHost.Frame();
        Assert.Same(tBella, tTexture.mainTexture);
        // The texture size follows the picture: 16 × 8 for the second one.
        Assert.Equal(8, tTexture.height);
        Assert.Equal(new Vector3(-30, 5, 0), tGo.transform.localPosition);

        // A type without a picture keeps the last one.
        GameData.SharedData.CurrentPlayerType = GamePlayerTypes.Face3;
        EngineHost.Frame();
        Assert.Same(tBella, tTexture.mainTexture);
    }

    [Fact]
    public void TheScoreLabelBumpsWhenItsTextChanges()
    {
        TestWorld.Start();
        GameObject tGo = new GameObject("Score");
        UILabel tLabel = tGo.AddComponent<UILabel>();
        tLabel.text = "10";
        Animation tAnim = tGo.AddComponent<Animation>();
        // Turning off automatic play means only a text change can start the clip.
        tAnim.playAutomatically = false;
        tAnim.clip = new AnimationClip { name = "bump", length = 0.5f };
        tGo.AddComponent<DancePlayerScoreAddEffect>();
        EngineHost.Frames(2);
        Assert.False(tAnim.isPlaying);

        tLabel.text = "20";
        EngineHost.Frames(5);
        Assert.True(tAnim.isPlaying);

        Assert.True(EngineHost.RunUntil(() => !tAnim.isPlaying, 30));
        tLabel.text = "30";
        EngineHost.Frame();
        // Once the clip has finished, a new change starts it again within one frame.
        Assert.True(tAnim.isPlaying);
    }

    [Fact]
    public void SelectingAFaceButtonSwapsItsBackground()
    {
        TestWorld.Start();
        SelectFaceButton tButton = new GameObject("Face").AddComponent<SelectFaceButton>();
        tButton.bgUiTexture = tButton.gameObject.AddComponent<UITexture>();
        tButton.selectBgTexture = new Texture2D(4, 4);
        tButton.unSelectBgTexture = new Texture2D(4, 4);
        tButton.Selected = true;
        EngineHost.Frame();
        Assert.Same(tButton.selectBgTexture, tButton.bgUiTexture.mainTexture);
        tButton.Selected = false;
        // Deselecting is checked with no frame in between, so the background must swap straight
        // from the setter.
        Assert.Same(tButton.unSelectBgTexture, tButton.bgUiTexture.mainTexture);
    }

    static GameObject NewPopupPrefab()
    {
        GameObject tRoot = EngineHost.NewAsset("Invitation Popup");
        // This z of 5 is the one the flight check in the first test expects to be kept.
        tRoot.transform.localPosition = new Vector3(0, 0, 5);
        TallenorUITransitionPlayer tPlayer = tRoot.AddComponent<TallenorUITransitionPlayer>();
        tPlayer.appearAnimationClip = "appear";
        tPlayer.disappearAnimationClip = "disappear";
        Animation tAnim = tRoot.AddComponent<Animation>();
        tAnim.AddClip(new AnimationClip { name = "appear", length = 0.3f }, "appear");
        tAnim.AddClip(new AnimationClip { name = "disappear", length = 0.5f }, "disappear");
        // The first test reads the popup's message type from this child.
        TallenorGlobalDefs.AddChild(tRoot, "Auto", null).AddComponent<GameUiInvitationAutoController>();
        foreach (GameButtonId tId in new[] { GameButtonId.Invitation_Close, GameButtonId.Invitation_Makeup, GameButtonId.Invitation_Stage })
        {
            // Naming each button after its id lets the tests find it with transform.Find.
            GameObject tButton = TallenorGlobalDefs.AddChild(tRoot, tId.ToString(), null);
            tButton.AddComponent<UISprite>().spriteName = "up";
            GameUISpriteIDButton tIdButton = tButton.AddComponent<GameUISpriteIDButton>();
            tIdButton.buttonId = tId;
            // The "up" and "down" sprite names let the first test see the pressed state.
            tIdButton.widgetData.pressedSpriteName = "down";
        }
        return tRoot;
    }

    static void Present(GameObject pPrefab, int pTimes, Action<GameButtonId> pOnClosed)
    {
        GameInvitationPresent tPresent = new GameObject("Invitation").AddComponent<GameInvitationPresent>();
        tPresent.popupObjectPrefab = pPrefab;
        // The presenter runs its own coroutine, with (200, -100, 0) as the target the popup flies
        // towards after a button click.
        tPresent.StartCoroutine(tPresent.PresentInvitation(pTimes, new Vector3(200, -100, 0), pOnClosed, PopupMessageTypes.Invitation));
    }

    static TallenorUITransitionPlayer Shown(GameMainController pMain)
    {
        // This returns null while no popup is under the screen root.
        return pMain.ScreenRootTrans.GetComponentInChildren<TallenorUITransitionPlayer>();
    }
}
