/*
 * Drives the dance scene end to end on the simulated engine. EnterDance starts the game through
 * TestWorld, and PrepareDance registers the prefabs the scene loads and subscribes BuildLevel to
 * EngineHost.LevelLoading, so entering the "Dance" level creates the named UI, cameras and
 * markers. Make builds every object and files it by name in sLevel, which L reads back. Run steps
 * frames and taps each newly seen prompt under DanceButtonPos: it sets the scale of the prompt's
 * ClickEffects child before clicking, then appends the score label and the shown effect to sTaps.
 * The static fields carry state between helper calls within a test, and PrepareDance clears them
 * before each dance is set up.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;
using UnityEngine;
using Prime31;
using TabTale;
using TabTale.Plugins.PSDK;

/// <summary>
/// The dance stage (GameDanceSceneManager with its prompt buttons) and the test dance scene, on the
/// few level objects and prefabs the code looks up, built here as the engine would load them.
/// </summary>
public class DanceTests
{
    /// <summary>
    /// NaN as a tap scale means "leave this button alone". Run tests it with float.IsNaN, since NaN
    /// never equals itself.
    /// </summary>
    const float Untapped = float.NaN;
    /// <summary>
    /// Clip specs are written as "name:length" in seconds and parsed by AddClips. The three dance
    /// clips are shared by the couple and the bridesmaid prefab.
    /// </summary>
    const string Dances = "dance_01:6 dance_02:6 dance_03:6";
    /// <summary>
    /// breath_01 comes first, so AddClips makes it the default clip of any Animation that has no
    /// default yet, such as the groom prefab's.
    /// </summary>
    const string Couple = "breath_01:1 photo_02_001:0.5 photo_001:1 photo_003:1 shengli:1 " + Dances;
    /// <summary>
    /// Scores creates the effect children in this order, and SinglePrompt and DoublePrompt read
    /// index 0 to 3 as Perfect, Cool, Good and Miss. Tap returns the first of them found active.
    /// </summary>
    static readonly string[] Effects = { "Perfect", "Cool", "Good", "Miss" };
    /// <summary>
    /// Maps each name to the object Make built under it. A later object with the same name replaces
    /// the entry, so L finds the newest one, for example the second "UI Root" in the test-dance
    /// test.
    /// </summary>
    static readonly Dictionary<string, GameObject> sLevel = new Dictionary<string, GameObject>();
    /// <summary>
    /// Prompt buttons Run has already met. Each is tapped at most once, and the scale index counts
    /// buttons across every Run call since the last PrepareDance, not per call.
    /// </summary>
    static readonly HashSet<GameObject> sSeen = new HashSet<GameObject>();
    /// <summary>
    /// One entry per tap made by Run: the score label text, a space and the effect Tap returned,
    /// e.g. "3 Perfect".
    /// </summary>
    static readonly List<string> sTaps = new List<string>();
    static GameMainController sController;

    [Fact]
    public void TheDanceRunsFromTheEntranceToTheScorePanelAndTheMap()
    {
        // A first visit, so EnterDance expects the tutorial variant of the difficulty popup.
        EnterDance(true);
        // Earlier scene scores, so the panel total can be traced: 30 dance + 0 dress-up + 120
        // make-up + 180 spa = 330.
        GameScoreManager.SharedScore.setModelWithoutItem(GameSceneNames.SPA, 180);
        GameScoreManager.SharedScore.setModelWithoutItem(GameSceneNames.MakeUp, 120);
        Animation tBride = sController.SceneCharacterTrans.GetComponent<Animation>();
        Assert.True(GameObject.Find("stooge 1").GetComponent<Animation>().IsPlaying("banniang_cycle_01"));
        Assert.True(tBride.IsPlaying("photo_001"));

        // On a first visit, Beginner is expected to open the tutorial popup as the screen root's
        // only child, and closing it starts the dance.
        Click(GameButtonId.Dance_Beginner);
        Assert.Equal(1, sController.ScreenRootTrans.childCount);
        Click(GameButtonId.Dance_Tutorial_Close);
        float tStart = WaitDanceStart();
        Assert.Equal(24, UnityEngine.Object.FindObjectOfType<GameDanceSceneManager>().mDanceHighScore);
        Assert.False(GameData.SharedData.isFristOpenInvitation);
        // The first prompt, tapped at scale 0.5, is expected about one second after the dance
        // camera starts.
        Assert.True(Run(() => sTaps.Count == 1, 40, 0.5f));
        Assert.InRange(Time.time - tStart, 0.99f, 1.04f);

        // Every prompt is tapped at 0.5 until the bride plays the victory clip. The tenth tap
        // leaves the dance score at 30 with a Perfect.
        Assert.True(Run(() => tBride.IsPlaying("shengli"), 600, 0.5f));
        Assert.Equal(10, sTaps.Count);
        Assert.Equal("30 Perfect", sTaps[9]);
        Assert.True(GameObject.Find("stooge 1").GetComponent<Animation>().IsPlaying("clap"));
        Assert.True(Run(() => Panel("UI - Obj - Stars") != null && Panel("UI - Obj - Stars").GetComponent<Animation>().isPlaying, 400));
        Assert.Equal("30 0 120 180 330", string.Join(" ", Array.ConvertAll(new[] { "Dance", "DressUp", "MakeUp", "Spa", "Total" },
            pPart => Panel("UI - Label - Score" + pPart).GetComponent<UILabel>().text)));
        Assert.True(Panel("UI - Obj - Stars").GetComponent<Animation>().IsPlaying("Dance_UI_Star3"));
        // The total of 330 beats the 0 that EnterDance stored as HighScore, so it is saved and
        // NewHigh shows.
        Assert.True(Run(() => PlayerPrefs.GetInt("HighScore") == 330, 60));
        Assert.True(Panel("UI - Sprite - NewHigh").gameObject.activeSelf);

        // After the panel the game is expected back on the map, with the won result saved as 1,
        // the one invitation credit from EnterDance spent and the manager gone.
        Assert.True(Run(() => sController.CurSceneId == GameSceneId.Map && sController.SceneSwitchTransitionFinished, 300));
        Assert.Equal(1, PlayerPrefs.GetInt("DanceSceneResult"));
        Assert.Equal(0, GameData.SharedData.InvitationRemainingTimes);
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameDanceSceneManager>());
    }

    [Fact]
    public void ATapScoresByTheClickEffectsScaleAndAnUntappedButtonReportsAMiss()
    {
        // Not a first visit, so the plain difficulty popup opens and Master is picked from it.
        EnterDance(false);
        Click(GameButtonId.Dance_Master);
        WaitDanceStart();
        Assert.Equal(48, UnityEngine.Object.FindObjectOfType<GameDanceSceneManager>().mDanceHighScore);
        GameObject tCombo = L("Sprite - Combo");
        bool tComboShown = false;
        // Scales follow the order in which buttons appear: 0.5, 0.7, 1, 0.25, 0.1, -0.5, 0.5, then
        // NaN for every later button. The expected scores step by 3 for Perfect, 2 for Cool, 1 for
        // Good and 0 for a Miss: 0+3=3, +2=5, +1=6, +2=8, +1=9, +0=9, +3=12. tComboShown records
        // that the combo sprite was active on some frame, since it is expected hidden again at the
        // end.
        Assert.True(Run(() => (tComboShown |= tCombo.activeSelf) && sTaps.Count == 7, 250, 0.5f, 0.7f, 1f, 0.25f, 0.1f, -0.5f, 0.5f, Untapped));
        Assert.Equal(new[] { "3 Perfect", "5 Cool", "6 Good", "8 Cool", "9 Good", "9 Miss", "12 Perfect" }, sTaps);
        Assert.False(tCombo.activeSelf);
        // The Perfect after the miss is expected to restart the combo count at 1.
        Assert.Equal("1", tCombo.GetComponent<UILabel>().text);

        // The newest prompt is the double prompt whose first button took the seventh tap (12
        // Perfect). Its second button met the NaN scale and was left untapped, so its Miss is
        // awaited.
        Transform tSecond = L("DanceButtonPos").transform.GetChild(L("DanceButtonPos").transform.childCount - 1).Find("UI - Sprite Button - Dance - DoubleClick2");
        Assert.True(Run(() => tSecond.Find("Miss").gameObject.activeSelf, 60));
        // The first button, tapped and its effect over, keeps its Perfect and shows no miss.
        Transform tFirst = tSecond.parent.Find("UI - Sprite Button - Dance - DoubleClick1");
        Assert.True(tFirst.Find("Perfect").gameObject.activeSelf);
        Assert.False(tFirst.Find("Miss").gameObject.activeSelf);
        Assert.Equal("12", L("Label - Coco - Score").GetComponent<UILabel>().text);
    }

    [Fact]
    public void ThreeMissesInARowMakeTheBrideStumbleUntilSheFallsBackInStep()
    {
        EnterDance(false);
        Click(GameButtonId.Dance_Beginner);
        float tStart = WaitDanceStart();
        Animation tBride = sController.SceneCharacterTrans.GetComponent<Animation>();
        GameObject tTrail = L("doll L Finger4").transform.Find("TrailBox").gameObject;

        // Scales Untapped, Untapped, 0.5, then Untapped for the rest: only the third prompt is
        // tapped (3 Perfect). Frames run to 10.45 s after the dance start, where no stumble is
        // expected yet.
        Assert.True(Run(() => Time.time - tStart > 10.45f, 400, Untapped, Untapped, 0.5f, Untapped));
        Assert.Equal(new[] { "3 Perfect" }, sTaps);
        Assert.False(tBride.IsPlaying("daduan"));
        Assert.True(Run(() => tBride.IsPlaying("daduan"), 10, Untapped));
        // The finger trail is expected off while the bride stumbles.
        Assert.False(tTrail.activeSelf);

        // While she stumbles, the newest prompt is expected to show the miss sprite, and a tap on
        // it shows no effect, so Tap returns null.
        Assert.True(Run(() => Time.time - tStart > 11.2f, 30, Untapped));
        Transform tLocked = L("DanceButtonPos").transform.GetChild(L("DanceButtonPos").transform.childCount - 1);
        Assert.Equal("click_btn/miss_btn", tLocked.GetComponent<UISprite>().spriteName);
        Assert.Null(Tap(tLocked.gameObject, 0.5f));
        // After the stumble clip stops, one more frame passes before she is expected back in
        // dance_03. She should be in step with the bridesmaid to three decimal places, with the
        // trail back on and the score still 3.
        Assert.True(Run(() => !tBride.IsPlaying("daduan"), 60, Untapped));
        EngineHost.Frame();
        Assert.True(tBride.IsPlaying("dance_03"));
        Assert.Equal(GameObject.Find("stooge 1").GetComponent<Animation>()["dance_03"].time, tBride["dance_03"].time, 3);
        Assert.True(tTrail.activeSelf);
        Assert.Equal("3", L("Label - Coco - Score").GetComponent<UILabel>().text);
    }

    [Fact]
    public void AStumbleEndingWithTheBridesmaidsClipFallsInStepOnHerNextClip()
    {
        EnterDance(false);
        Click(GameButtonId.Dance_Beginner);
        WaitDanceStart();
        Animation tBride = sController.SceneCharacterTrans.GetComponent<Animation>();
        Animation tMaid = GameObject.Find("stooge 1").GetComponent<Animation>();
        // Same scales as the stumble test, run until the stumble starts, when the bridesmaid is
        // expected in dance_02.
        Assert.True(Run(() => tBride.IsPlaying("daduan"), 400, Untapped, Untapped, 0.5f, Untapped));
        Assert.True(tMaid.IsPlaying("dance_02"));

        // Both clips end within the next frame.
        tBride["daduan"].time = tBride["daduan"].length - 0.5f / 30f;
        tMaid["dance_02"].time = tMaid["dance_02"].length - 0.5f / 30f;
        // No exception may occur over three frames. Both should then play dance_03 at the same
        // clip time, so the bride joins the bridesmaid's next clip.
        TestWorld.AssertNothingThrown(() => EngineHost.Frames(3));
        Assert.True(tMaid.IsPlaying("dance_03"));
        Assert.True(tBride.IsPlaying("dance_03"));
        Assert.Equal(tMaid["dance_03"].time, tBride["dance_03"].time);
    }

    [Fact]
    public void AScoreNotAboveTheSavedHighScoreStaysATapReplaysTheAwardAndAFailedLevelGoesToTheMap()
    {
        // All prompts stay untapped, so the dance scores 0 and the total is the 180 spa points.
        // That equals the saved 180, and a total not above the high score leaves HighScore
        // unchanged and NewHigh hidden.
        EnterDance(false, 180);
        GameScoreManager.SharedScore.setModelWithoutItem(GameSceneNames.SPA, 180);
        Click(GameButtonId.Dance_Beginner);
        WaitDanceStart();
        Assert.True(Run(() => Panel("UI - Obj - Stars") != null && Panel("UI - Obj - Stars").GetComponent<Animation>().isPlaying, 1000, Untapped));
        Assert.Equal("180", Panel("UI - Label - ScoreTotal").GetComponent<UILabel>().text);
        Assert.True(Panel("UI - Obj - Stars").GetComponent<Animation>().IsPlaying("Dance_UI_Star2"));
        EngineHost.Frames(60);
        Assert.False(Panel("UI - Sprite - NewHigh").gameObject.activeSelf);
        Animation tCelebrate = GameObject.FindWithTag("CameraCelebrate").GetComponent<Animation>();
        Assert.False(tCelebrate.isPlaying);
        // The tap gesture goes straight to the manager's object, and the celebrate camera is
        // expected to play again in response.
        UnityEngine.Object.FindObjectOfType<GameDanceSceneManager>().gameObject.SendMessage("OnTap", new TapGesture(), SendMessageOptions.RequireReceiver);
        Assert.True(Run(() => tCelebrate.isPlaying, 60));
        Assert.True(Run(() => sController.CurSceneId == GameSceneId.Map, 300));
        Assert.Equal(180, PlayerPrefs.GetInt("HighScore"));
        // The failed level stores 0 as the dance result, where the won dance in the first test
        // stores 1.
        Assert.Equal(0, PlayerPrefs.GetInt("DanceSceneResult"));
    }

    [Fact]
    public void PauseStopsTimeUntilContinueOrBackAndTryAgainResetsTheScoreAfterARewardVideo()
    {
        EnterDance(false);
        // Back on the difficulty popup picks the beginner dance and takes the mask away.
        Assert.True(L("UI - Texture - Mask").activeSelf);
        EngineHost.PressKey(KeyCode.Escape);
        WaitDanceStart();
        Assert.False(L("UI - Texture - Mask").activeSelf);
        // One prompt tapped at 0.5 shows the dance is running before it is paused.
        Assert.True(Run(() => sTaps.Count == 1, 40, 0.5f));

        // Pause is expected to set timeScale to 0, so Time.time stands still over 30 frames, and
        // the pause popup is the screen root's only child.
        Click(GameButtonId.Dance_Pause);
        float tTime = Time.time;
        EngineHost.Frames(30);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(tTime, Time.time);
        Assert.Equal(1, sController.ScreenRootTrans.childCount);
        Click(GameButtonId.Dance_Continue);
        Assert.Equal(1f, Time.timeScale);
        // Escape toggles the pause: the first press pauses, the second continues.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(0f, Time.timeScale);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(1f, Time.timeScale);
        // While the application is paused, timeScale stays 1. On resume, the dance is expected to
        // come back paused.
        EngineHost.Pause(true);
        Assert.Equal(1f, Time.timeScale);
        EngineHost.Pause(false);
        Assert.Equal(0f, Time.timeScale);
        Click(GameButtonId.Dance_Continue);

        UILabel tScore = L("Label - Coco - Score").GetComponent<UILabel>();
        // Try Again without a ready reward video leaves the score at 3. With HasReadyAd set, it is
        // expected to restart with the score at 0.
        Click(GameButtonId.Dance_TryAgain);
        EngineHost.Frames(2);
        Assert.Equal("3", tScore.text);
        TallenorAdRewardController.SharedController.HasReadyAd = true;
        Click(GameButtonId.Dance_TryAgain);
        EngineHost.Frames(2);
        Assert.Equal("0", tScore.text);

        // The map from the pause popup leaves the running dance.
        Click(GameButtonId.Dance_Pause);
        Click(GameButtonId.Dance_Map);
        // The switch to the map must finish without an exception.
        TestWorld.AssertNothingThrown(() => Assert.True(EngineHost.RunUntil(() => sController.CurSceneId == GameSceneId.Map && sController.SceneSwitchTransitionFinished, 300)));
        EngineHost.Frames(60);
    }

    [Fact]
    public void TestDanceShowsItsPromptsOnTheirFramesAndTalliesTheScores()
    {
        // Plain game start without PrepareDance, so sLevel, sSeen and sTaps are not cleared here;
        // only the score listeners are. The objects this test checks are held in locals.
        TestWorld.Start();
        ClearScoreListeners();
        Make(null, "UI Root", "UI_Root", null);
        UILabel[] tLabels = Array.ConvertAll(new[] { "Tallenor", "Dancer1", "Dancer2" },
            pName => Make(null, "Label - " + pName + " - Score", null, null, typeof(UILabel)).GetComponent<UILabel>());
        // The prompts are scene objects tagged DanceClick and DanceDoubleClick, not prefabs.
        GameObject tSingle = SinglePrompt(Make(null, "click", "DanceClick", null));
        GameObject tDouble = DoublePrompt(Make(null, "double click", "DanceDoubleClick", null));
        new GameObject("Test Dance").AddComponent<TestDance>();
        EngineHost.Frame();

        Assert.True(EngineHost.RunUntil(() => tSingle.activeSelf, 10));
        Assert.False(tDouble.activeSelf);
        Assert.Equal(new Vector3(-300f, -150f, 0f), tSingle.transform.localPosition);
        // Taps at 0.5, 0.8 and 1.2 give Perfect, Cool and Good, so the first label ends at 3 + 2 +
        // 1 = 6.
        Assert.Equal("Perfect", Tap(tSingle, 0.5f));
        Assert.True(EngineHost.RunUntil(() => tDouble.activeSelf, 5));
        Assert.Equal("Cool", Tap(tDouble.transform.Find("UI - Sprite Button - Dance - DoubleClick1").gameObject, 0.8f));
        Assert.Equal("Good", Tap(tDouble.transform.Find("UI - Sprite Button - Dance - DoubleClick2").gameObject, 1.2f));
        Assert.True(EngineHost.RunUntil(() => tSingle.transform.localPosition.x == -26f, 5));
        EngineHost.Frames(60);
        Assert.Equal("6", tLabels[0].text);
        // Only a range is asserted for the two other dancers' scores.
        Assert.InRange(float.Parse(tLabels[1].text), 0.01f, 12f);
        Assert.InRange(float.Parse(tLabels[2].text), 0.01f, 9f);
    }

    [Fact]
    public void ALockedDanceStopsAfterTheEntranceUntilAPaidBuyInTheMaskRestartsIt()
    {
        // No invitation credit, so EnterDance expects the lock mask instead of the difficulty
        // popup. An unpaid buy must leave the popup hidden, and a paid one removes the mask and
        // replays the entrance.
        EnterDance(false, 0, 0);
        Assert.Equal(GameStoreController.EventState.BuyFailed, BuyInMask(false));
        EngineHost.Frames(60);
        Assert.False(L("UI Panel - Popup DanceHardSelect").activeSelf);
        Assert.Equal(GameStoreController.EventState.BuySuccessful, BuyInMask(true));
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameSceneLockMask>());
        Assert.True(L("CameraEntrance").GetComponent<Animation>().isPlaying);
        Assert.True(EngineHost.RunUntil(() => L("UI Panel - Popup DanceHardSelect").activeSelf, 150));
    }

    [Fact]
    public void TheFirstShowTimeEndFreezesTheDanceInTheMiniStoreAndAPaidBuyResumesItLater()
    {
        // A 13-clip dance order with one credit; the first-show-time-end flag is expected to be on
        // at entry.
        EnterDance(false, 0, 1, 13);
        Assert.True(GameData.SharedData.isFristShowTimeEndOpenMiniStore);
        Click(GameButtonId.Dance_Beginner);
        float tStart = WaitDanceStart();
        AnimationState tCamera = L("CameraDance").GetComponent<Animation>()["dance"];
        // The mini store is expected to freeze the dance camera by setting its speed to 0. It
        // opens 48 to 48.6 s after the start and saves the flag as 0.
        Assert.True(EngineHost.RunUntil(() => tCamera.speed == 0f, 1500));
        float tOpen = Time.time;
        Assert.InRange(tOpen - tStart, 48f, 48.6f);
        Assert.Equal(GameSceneLockMaskType.ShowMiniStoreFirst, UnityEngine.Object.FindObjectOfType<GameSceneLockMask>().mSelfLockMaskType);
        Assert.Equal(0, PlayerPrefs.GetInt("isFristShowTimeEndOpenMiniStore", 1));
        float tCameraTime = tCamera.time;
        EngineHost.Frames(90);
        Assert.Equal(tCameraTime, tCamera.time);
        Assert.Equal(GameStoreController.EventState.BuySuccessful, BuyInMask(true));
        Assert.True(EngineHost.RunUntil(() => tCamera.speed == 1f, 3));
        // tPause is the time the dance stood still, from the store opening to the frame the camera
        // resumed, plus one second. The show time must then start 66.8 to 66.95 s after the start
        // once that pause is taken off.
        float tPause = Time.time + 1f - tOpen;
        Assert.True(EngineHost.RunUntil(() => L("DanceShowTime").GetComponent<Animation>().isPlaying, 700));
        Assert.InRange(Time.time - tStart - tPause, 66.8f, 66.95f);

        // A try again after this dance times its prompts from its own start again.
        Assert.True(EngineHost.RunUntil(() => sController.SceneCharacterTrans.GetComponent<Animation>().IsPlaying("shengli"), 900));
        // A ready reward video, so Try Again restarts the dance.
        TallenorAdRewardController.SharedController.HasReadyAd = true;
        Click(GameButtonId.Dance_TryAgain);
        float tRetry = Time.time;
        // Run has not been called before in this test, so sTaps and sSeen are empty and the first
        // prompt found is the one tapped.
        Assert.True(Run(() => sTaps.Count == 1, 300, 0.5f));
        // The screen fades out and in, then the first prompt comes, not put off by the mini store's pause.
        Assert.InRange(Time.time - tRetry, 1.5f, 2.5f);
    }

    /// <summary>
    /// Buys in the lock mask through its Store_Mini_Buy button with billing paying or not, answers
    /// the result alert and returns the store's event.
    /// </summary>
    static GameStoreController.EventState BuyInMask(bool pPaid)
    {
        // Opened stands for "no result yet". The handler overwrites it with the store's next
        // event, which the wait below looks for.
        GameStoreController.EventState tState = GameStoreController.EventState.Opened;
        GameStoreController.SharedController.onStoreEvent += pState => tState = pState;
        // Every store product is offered by the billing service at 1 USD, so the purchase can go
        // through billing.
        GameData.SharedData.StoreProductDatas.ForEach(tProduct => PSDKMgr.Instance.GetBilling().AddProduct(tProduct.BundleId, 1m, "USD"));
        PsdkBillingService.AnswerPaid = pPaid;
        // The alert showing before the buy, so the wait below notices the new result alert.
        EtceteraAlert tOld = EtceteraAndroid.ShowingAlert;
        Assert.True(GamePluginManager.ShareManager.StoreKitIsSupported);
        Click(GameButtonId.Store_Mini_Buy);
        Assert.True(EngineHost.RunUntil(() => EtceteraAndroid.ShowingAlert != tOld, 30));
        // Answers the result alert with its positive button; the store event is awaited after
        // this.
        EtceteraAndroidManager.ClickAlertButton(EtceteraAndroid.ShowingAlert.PositiveButton);
        Assert.True(EngineHost.RunUntil(() => tState != GameStoreController.EventState.Opened, 30));
        return tState;
    }

    /// <summary>
    /// Starts the game with the dance's prefabs and level (a dance order of pClips clips), enters the
    /// dance on pCredit invitation credits and runs until the entrance has ended; the difficulty
    /// popup shows unless the scene is locked.
    /// </summary>
    static void EnterDance(bool pFirstVisit, int pHighScore = 0, int pCredit = 1, int pClips = 3)
    {
        // The first-visit flag and the high score go in through TestWorld.Start's callback.
        sController = TestWorld.Start(delegate
        {
            PlayerPrefs.SetInt("isFristOpenInvitation", pFirstVisit ? 1 : 0);
            PlayerPrefs.SetInt("HighScore", pHighScore);
        });
        // Runs after the start, as PrepareDance reads the started controller's scene character.
        PrepareDance(pClips);
        GameData.SharedData.InvitationAddRemainingTimes(pCredit);
        Assert.True(EngineHost.RunUntil(() => sController.SceneSwitchTransitionFinished, 30));
        sController.EnterGameScene(GameSceneId.Dance);
        // The entrance counts as ended once the map button exists in the level and is inactive.
        Assert.True(EngineHost.RunUntil(() => L("UI - Sprite Button (map)") != null && !L("UI - Sprite Button (map)").activeSelf, 150));
        // With credit, the difficulty popup shows (the tutorial variant on a first visit); with
        // none, the lock mask exists instead.
        Assert.Equal(pCredit > 0, L("UI Panel - Popup DanceHardSelect" + (pFirstVisit ? "_Tutorial" : "")).activeSelf);
        Assert.Equal(pCredit == 0, UnityEngine.Object.FindObjectOfType<GameSceneLockMask>() != null);
    }

    /// <summary>
    /// On a started game: the dance's prefabs and level (a dance order of pClips clips) and the couple's clips.
    /// </summary>
    internal static void PrepareDance(int pClips)
    {
        ClearScoreListeners();
        sLevel.Clear();
        sSeen.Clear();
        sTaps.Clear();
        RegisterPrefabs(pClips);
        // BuildLevel ignores every level but "Dance".
        EngineHost.LevelLoading += BuildLevel;
        // daduan (2 s) is the stumble clip. Only the bride gets it; the groom prefab has Couple
        // alone.
        AddClips(GameMainController.SharedController.SceneCharacterTrans.GetComponent<Animation>(), Couple + " daduan:2");
    }

    /// <summary>
    /// Runs until the dance camera starts with the dance; returns that time.
    /// </summary>
    static float WaitDanceStart()
    {
        Assert.True(EngineHost.RunUntil(() => L("CameraDance").GetComponent<Animation>().isPlaying, 60));
        return Time.time;
    }

    /// <summary>
    /// Runs frames until pDone, tapping each new prompt button with the next scale of pScales (the last
    /// repeats; NaN leaves it untapped) and noting the score label and the effect shown after each tap.
    /// </summary>
    static bool Run(Func<bool> pDone, int pMaxFrames, params float[] pScales)
    {
        return EngineHost.RunUntil(delegate
        {
            foreach (UIEventListener tButton in L("DanceButtonPos").GetComponentsInChildren<UIEventListener>())
            {
                // sSeen.Add runs first, so a button is marked seen even when pScales is empty. The
                // index is the count of buttons seen so far, capped at the last scale, minus one.
                // With scales (0.5, NaN), the first new button gets 0.5 and every later new one
                // NaN. A button seen before gets Untapped.
                float tScale = sSeen.Add(tButton.gameObject) && pScales.Length > 0 ? pScales[Math.Min(sSeen.Count, pScales.Length) - 1] : Untapped;
                if (!float.IsNaN(tScale))
                {
                    string tEffect = Tap(tButton.gameObject, tScale);
                    // The label is read right after the click, so the entry holds the score
                    // including this tap.
                    sTaps.Add(L("Label - Coco - Score").GetComponent<UILabel>().text + " " + tEffect);
                }
            }
            return pDone();
        }, pMaxFrames);
    }

    /// <summary>
    /// Presses a prompt button while its ClickEffects has the scale; returns the score effect it shows.
    /// </summary>
    static string Tap(GameObject pButton, float pScale)
    {
        // The ClickEffects scale at the moment of the click picks the effect. The tests expect 0.5
        // to give Perfect, 0.7, 0.8 and 0.25 Cool, 1, 0.1 and 1.2 Good, and -0.5 Miss.
        pButton.transform.Find("ClickEffects").localScale = Vector3.one * pScale;
        UICamera.Click(pButton);
        // Null when no effect child is active, as for the locked miss button.
        return Array.Find(Effects, pName => pButton.transform.Find(pName).gameObject.activeSelf);
    }

    static void Click(GameButtonId pId)
    {
        // Clicks the first behaviour found with that ButtonId and fails the test when there is
        // none, e.g. before a popup has been created.
        foreach (MonoBehaviour tButton in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (tButton is IGameUIButtonIdentifier && ((IGameUIButtonIdentifier)tButton).ButtonId == pId)
            {
                UICamera.Click(tButton.gameObject);
                return;
            }
        }
        Assert.Fail("no button " + pId);
    }

    internal static GameObject L(string pName)
    {
        GameObject tObject;
        sLevel.TryGetValue(pName, out tObject);
        return tObject;
    }

    static Transform Panel(string pChild)
    {
        // The score panel is placed under DanceScorePos. Null comes back until it exists, so Run
        // conditions can poll for it.
        Transform tPanel = L("DanceScorePos").transform.Find("UI - GameObject - ScoreTotal - NO1");
        return tPanel == null ? null : tPanel.Find(pChild);
    }

    static void ClearScoreListeners()
    {
        // Sets DanceSceneButton's private static sendScore field to null by reflection, so what an
        // earlier test stored there does not carry over.
        typeof(DanceSceneButton).GetField("sendScore", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>
    /// The "Dance" level: the UI the scene finds by name and tag, the cameras and markers.
    /// </summary>
    static void BuildLevel(string pLevel)
    {
        // Called for every loaded level; only "Dance" is built.
        if (pLevel != "Dance")
        {
            return;
        }
        GameObject tUi = Make(null, "UI Root", "UI_Root", null);
        foreach (string tName in new[] { "UI Panel - Popup DanceContinue", "UI Panel - Popup DanceContinue_01", "UI - Sprite Button (map)",
            "UI - Texture - Mask", "Score - Coco", "DanceButtonPos", "DanceScorePos" })
        {
            // These objects are tagged with their own names.
            Make(tUi, tName, tName, null);
        }
        foreach (string tName in new[] { "UI Panel - Popup DanceHardSelect", "UI Panel - Popup DanceHardSelect_Tutorial" })
        {
            // Both popup variants get Beginner and Master, so either one can start the dance.
            GameObject tPopup = Make(tUi, tName, null, null);
            Button(tPopup, GameButtonId.Dance_Beginner);
            Button(tPopup, GameButtonId.Dance_Master);
        }
        Button(tUi, GameButtonId.Dance_TryAgain);
        Make(tUi, "Pause", null, null, typeof(GameUISwitchSpriteIDButton)).GetComponent<GameUISwitchSpriteIDButton>().buttonId = GameButtonId.Dance_Pause;
        Make(tUi, "UI - Texture - Score BG", null, "Dance_UI_Ranking_Appear:0.5 Dance_UI_Ranking_DisAppear:0.5");
        Make(tUi, "UI - Texture - Read GO", null, "go:1");
        Make(tUi, "UI - Texture - 321", null, "count:1");
        Make(tUi, "Sprite - AllCombo", null, "Dance_UI_ShowAllCombo:1");
        Make(tUi, "Sprite - Combo", null, null, typeof(GameUIScoreEffects), typeof(UILabel));
        Make(tUi, "Label - Coco", null, null, typeof(UILabel));
        Make(tUi, "Label - Coco - Score", null, null, typeof(UILabel));
        Make(tUi, "DanceShowTime", "DanceShowTime", "Dance_UI_ShowTime_Appear:1", typeof(AudioSource));
        Make(null, "3D_Scene_Root", null, null);
        Make(null, "Main Camera", "MainCamera", null, typeof(Camera));
        // Each entry is "name clip:length". The object gets that clip and an AudioSource, plus
        // _Pos and _Focus objects tagged with their names.
        foreach (string tCamera in new[] { "CameraEntrance entrance:1.5", "CameraDance dance:90", "CameraCelebrate celebrate:1", "PositionAward award:1" })
        {
            string[] tParts = tCamera.Split(' ');
            Make(null, tParts[0], tParts[0], tParts[1], typeof(AudioSource));
            Make(null, tParts[0] + "_Pos", tParts[0] + "_Pos", null);
            Make(null, tParts[0] + "_Focus", tParts[0] + "_Focus", null);
        }
        // Finger objects; the stumble test finds a TrailBox child under the left one.
        Make(null, "doll L Finger4", null, null);
        Make(null, "doll R Finger4", null, null);
    }

    /// <summary>
    /// The prefabs the scene loads or holds: its manager, the cast, popups, prompts and score panel.
    /// </summary>
    static void RegisterPrefabs(int pClips)
    {
        GameObject tManagerPrefab = EngineHost.NewAsset("SceneManager_Dance");
        GameDanceSceneManager tManager = tManagerPrefab.AddComponent<GameDanceSceneManager>();
        // A dance order of pClips entries cycling through the three dances: with pClips = 4 it is
        // dance_01, dance_02, dance_03, dance_01.
        tManager.mDanceOrder1 = new string[pClips];
        for (int i = 0; i < pClips; i++)
        {
            tManager.mDanceOrder1[i] = "dance_0" + (i % 3 + 1);
        }
        // Bridesmaid clips: rest, clap, two poses, the shared dances, and three entrance (0.5 s)
        // and cycle (20 s) pairs.
        string tDancerClips = "banniang_stay:1 clap:1 banniang_pose_01:1 banniang_pose_02:1 " + Dances;
        for (int i = 1; i <= 3; i++)
        {
            tDancerClips += " banniang_entrance_0" + i + ":0.5 banniang_cycle_0" + i + ":20";
        }
        // A null name puts the clips on the asset itself.
        tManager.dancerPrefab = Make(EngineHost.NewAsset("dancer"), null, null, tDancerClips);
        Make(tManager.dancerPrefab, "Bip01", null, null);
        tManager.danceNamePrefab = Make(EngineHost.NewAsset("name"), null, null, null, typeof(UILabel));
        tManager.mPopupDanceTutorial = EngineHost.NewAsset("tutorial");
        Button(tManager.mPopupDanceTutorial, GameButtonId.Dance_Tutorial_Close);
        tManager.mPopupDancePause = EngineHost.NewAsset("pause");
        Button(tManager.mPopupDancePause, GameButtonId.Dance_Continue);
        Button(tManager.mPopupDancePause, GameButtonId.Dance_Map);
        tManager.singleClickBtn = SinglePrompt(EngineHost.NewAsset("click"));
        tManager.doubleClickBtn = DoublePrompt(EngineHost.NewAsset("double click"));
        // These are registered as resources looked up by name; the other assets go straight into
        // the manager's fields.
        EngineHost.RegisterResource("SceneManager_Dance", tManagerPrefab);
        EngineHost.RegisterResource("groom_001", Make(EngineHost.NewAsset("groom"), null, null, Couple));
        EngineHost.RegisterResource("TrailBox", EngineHost.NewAsset("TrailBox"));
        EngineHost.RegisterResource("common_screenshot_capture", Make(EngineHost.NewAsset("capture"), null, null, null, typeof(GameScreenshotCapture)));
        GameObject tLock = Make(EngineHost.NewAsset("lock"), null, null, null, typeof(GameSceneLockMask));
        Button(tLock, GameButtonId.Store_Mini_Buy);
        EngineHost.RegisterResource("common_scene_lock_mask", tLock);

        // Panel looks for this score panel under DanceScorePos. Its five labels show the Dance,
        // DressUp, MakeUp, Spa and Total scores.
        GameObject tPanel = Make(EngineHost.NewAsset("UI - GameObject - ScoreTotal - NO1"), null, null, null, typeof(AudioSource));
        Make(tPanel, "UI - Sprite - NewHigh", null, null, typeof(AudioSource));
        foreach (string tPart in new[] { "Dance", "DressUp", "MakeUp", "Spa", "Total" })
        {
            Make(tPanel, "UI - Label - Score" + tPart, null, null, typeof(UILabel), typeof(AudioSource));
        }
        // Star clips from one to five in half steps. The tests expect Star3 for a total of 330 and
        // Star2 for 180.
        Make(tPanel, "UI - Obj - Stars", null, "Dance_UI_Star1:1 Dance_UI_Star2:1 Dance_UI_Star2_5:1 Dance_UI_Star3:1 Dance_UI_Star3_5:1 Dance_UI_Star4:1 Dance_UI_Star4_5:1 Dance_UI_Star5:1");
        EngineHost.RegisterResource("UI - GameObject - ScoreTotal - NO1", tPanel);
    }

    /// <summary>
    /// A single tap prompt on pRoot: its show clip ends with onButtonShowEnd.
    /// </summary>
    static GameObject SinglePrompt(GameObject pRoot)
    {
        // The click component, collider, sprite and show clip all go on pRoot itself, so the root
        // is the button Run finds and Tap clicks.
        DanceSceneButtonClick tButton = Make(pRoot, null, null, "show:1.5", typeof(DanceSceneButtonClick), typeof(BoxCollider), typeof(UISprite)).GetComponent<DanceSceneButtonClick>();
        GameObject[] tScores = Scores(pRoot);
        tButton.mScorePerfect = tScores[0];
        tButton.mScoreCool = tScores[1];
        tButton.mScoreGood = tScores[2];
        tButton.mScoreMiss = tScores[3];
        return pRoot;
    }

    static GameObject DoublePrompt(GameObject pRoot)
    {
        // The double component and its show clip sit on the root, while the two tappable buttons
        // with colliders are the children DoubleClick1 and DoubleClick2, each with its own
        // effects.
        DanceSceneButtonDoubleClick tButton = Make(pRoot, null, null, "show:1.5", typeof(DanceSceneButtonDoubleClick)).GetComponent<DanceSceneButtonDoubleClick>();
        Make(pRoot, "Obj - flash", null, null, typeof(UITexture));
        GameObject[][] tScores = new GameObject[2][];
        for (int i = 0; i < 2; i++)
        {
            tScores[i] = Scores(Make(pRoot, "UI - Sprite Button - Dance - DoubleClick" + (i + 1), null, null, typeof(BoxCollider), typeof(UISprite)));
        }
        // Index 0 of each array belongs to DoubleClick1 and index 1 to DoubleClick2.
        tButton.mScorePerfect = new[] { tScores[0][0], tScores[1][0] };
        tButton.mScoreCool = new[] { tScores[0][1], tScores[1][1] };
        tButton.mScoreGood = new[] { tScores[0][2], tScores[1][2] };
        tButton.mScoreMiss = new[] { tScores[0][3], tScores[1][3] };
        return pRoot;
    }

    /// <summary>
    /// The ClickEffects child and the hidden score effects of a prompt button.
    /// </summary>
    static GameObject[] Scores(GameObject pButton)
    {
        // ClickEffects is the child Tap scales before clicking.
        Make(pButton, "ClickEffects", null, null);
        return Array.ConvertAll(Effects, delegate(string pName)
        {
            // Every effect starts inactive, so the one that becomes active names the score given.
            GameObject tEffect = Make(pButton, pName, null, "Dance_UI_Cool_Effect:0.5");
            tEffect.SetActive(false);
            return tEffect;
        });
    }

    static void Button(GameObject pParent, GameButtonId pId)
    {
        Make(pParent, pId.ToString(), null, null, typeof(GameUISpriteIDButton)).GetComponent<GameUISpriteIDButton>().buttonId = pId;
    }

    /// <summary>
    /// A new child of pParent named pName (a scene root when pParent is null), or pParent itself when
    /// pName is null, with a tag, components and placeholder clips "name:length" (the first is the
    /// default clip; a prompt's "show" clip plays on its own and calls onButtonShowEnd at its end).
    /// </summary>
    static GameObject Make(GameObject pParent, string pName, string pTag, string pClips, params Type[] pTypes)
    {
        // With a null name, the tag, components and clips go onto pParent, and sLevel is left as
        // it is.
        GameObject tObject = pName == null ? pParent : new GameObject(pName);
        if (pName != null && pParent != null)
        {
            // worldPositionStays false keeps the child's local values, so localPosition starts at
            // zero under the parent.
            tObject.transform.SetParent(pParent.transform, false);
        }
        if (pTag != null)
        {
            tObject.tag = pTag;
        }
        foreach (Type tType in pTypes)
        {
            tObject.AddComponent(tType);
        }
        if (pClips != null)
        {
            AddClips(tObject.AddComponent<Animation>(), pClips);
        }
        if (pName != null)
        {
            sLevel[pName] = tObject;
        }
        return tObject;
    }

    static void AddClips(Animation pAnimation, string pClips)
    {
        foreach (string tSpec in pClips.Split(' '))
        {
            string[] tParts = tSpec.Split(':');
            // Lengths are parsed with the invariant culture, so "0.5" reads the same on any
            // locale.
            AnimationClip tClip = new AnimationClip { name = tParts[0], length = float.Parse(tParts[1], System.Globalization.CultureInfo.InvariantCulture) };
            if (tClip.name == "show")
            {
                tClip.AddEvent(new AnimationEvent { time = tClip.length, functionName = "onButtonShowEnd" });
            }
            pAnimation.AddClip(tClip, tClip.name);
            // The first clip added becomes the default only when the Animation has none yet.
            pAnimation.clip = pAnimation.clip ?? tClip;
        }
        // Only an object whose default clip is "show", i.e. a prompt, plays on its own; the scene
        // plays the others.
        pAnimation.playAutomatically = pAnimation.clip.name == "show";
    }
}
