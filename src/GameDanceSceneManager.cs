/*
 * Runs the dance scene as a state machine driven by coroutines: ChangePlayStatus stores a
 * PlayStatus and starts the work for it, and each coroutine hands on to the next state when it
 * ends. A run goes from InitContent, which builds and dresses the bride, groom and three
 * bridesmaids, through a camera entrance, a difficulty popup, a timed rhythm game fed by a JSON
 * button file, an award sequence and a score card, and then to the map or a screenshot step. Hits
 * arrive through the DanceSceneButton.sendScore event in AddScore, which drives the combo, the
 * three-miss interruption and the dance score used in the final rating. In the arrays sized by
 * mDancerNumber, index 0 is the main character and 1 to 3 are the bridesmaids; the groom is
 * handled on his own through mGroomTrans.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallenorCommon.GlobalCommon;
using TallenorCommon.DressOrganization;
using TallenorCommon.EmbeddedAdvertising;
using TallenorCommon.SceneManagement;

[AddComponentMenu("Game/Global/Scene Manager - Main")]
public class GameDanceSceneManager : GameSceneManagerBase
{
    /// <summary>
    /// Name of the Unity level that Init loads with Application.LoadLevel. An inspector value
    /// replaces this default.
    /// </summary>
    public string DanceLevelName = "Dance";

    private GameObject m3DSceneRoot;
    public GameObject dancerPrefab;

    public  GameObject mPopupDanceTutorial;
    private GameObject mDanceTutorialObj;

    public GameObject mPopupDancePause;
    private GameObject mDancePauseObj;

    private bool mIsShowTimed = false;
    private bool mPaused = false;

    /// <summary>
    /// One main character plus three bridesmaids. This sizes mCharacterAnimPlayers, mAnimFlowRoles,
    /// mPlayerName, mDanceNameObjects and mDanceScoreObj, and the bridesmaid loops run from 1 to
    /// mDancerNumber - 1.
    /// </summary>
    private int mDancerNumber = 4;
    private Transform mCameraDanceTrans;
    private Transform mCameraDancePosTrans;
    private Transform mCameraDanceFocusTrans;

    /// <summary>
    /// Maximum scores for the three earlier scenes. CalculateBrideScore adds them to
    /// mDanceHighScore to get the denominator of mBrideScoreLevel.
    /// </summary>
    int mSpaHighScore = 180;
    int mMakeupHighScore = 180;
    int mDressupHighScore = 180;
    /// <summary>
    /// Default only. DanceDataDownloadFinished overwrites it with three points per AppDatas entry,
    /// which matches the top value of 3 that AddScore counts as a perfect hit.
    /// </summary>
    public int mDanceHighScore = 460;

    private TallenorDanceButtonIndexData mDanceIndexData;
    /// <summary>
    /// Set by the difficulty buttons: the normal file for Beginner and for the back key, the hard
    /// file for Master. InitDanceData loads it from StreamingAssets.
    /// </summary>
    string mDanceDataFile = "dance_normal.json";
    private bool mIsDancing = false;
    /// <summary>
    /// Index of the next AppDatas entry to spawn. StartDance moves it forward as entries fall due.
    /// </summary>
    private int mCurDanceBtnIndex = 0;
    /// <summary>
    /// Time.time when the dance began. Every timed event and button spawn is measured from this
    /// value.
    /// </summary>
    private float mStartDanceTime = 0f;

    private GameObject mDancePositionObj;

    //************************************Dance DataStart************************************
    private GameObject mShowTime;
    private ParticleSystem[] mShowTimeParticles;
    private GameObject mScorePositionObj;

    private GameObject mFirstScore;
    private GameObject mScondScore;
    private GameObject mThirdScore;

    private UILabel mCocoScoreLabel;
    private UILabel mDancer1ScoreLabel;
    private UILabel mDancer2ScoreLabel;

    private UILabel mCocoName;
    private UILabel mDance1Name;
    private UILabel mDance2Name;

    /// <summary>
    /// Running dance scores. AddScore writes only slot 0, the player's slot; CleanUI and the retry
    /// paths zero every slot.
    /// </summary>
    private int[] mDancerScores = new int[3];

    private GameObject[] mDanceScoreObj;

    //************************************Dance DataEnd************************************

    private PlayStatus mPlayStatus;
    private GameData mData;
    /// <summary>
    /// Idle animation players by dancer index. The MainController setter fills slot 0 and
    /// InitCharacters adds slots 1 to 3. They are disabled whenever scripted clips must play, and
    /// ShowDressScore and CleanContent turn them back on.
    /// </summary>
    private TallenorRoleIdleAnimationPlayer[] mCharacterAnimPlayers;
    private GameObject mRoleRingObj;
    private TallenorSceneRoleAnimationFlowController mAnimFlowController;
    private List<TallenorSceneRoleAnimFlowClipInfo[]> mCurrAnimFlowInfos;
    /// <summary>
    /// Animation roles by dancer index. Slot 0 wraps the main character and slots 1 to 3 wrap the
    /// spawned bridesmaids, which CleanContent destroys.
    /// </summary>
    private TallenorAnimationFlowRole[] mAnimFlowRoles;
    private TallenorSceneObjectFollow mCameraFollow;
    private UnityEngine.AI.NavMeshAgent mCharacterRootAgent;
    private bool mCharacterIsWalking;
    private bool mCharacterIsStoping;
    private UIAtlas mNeedMatchedUIAtlas;
    private TallenorUILockSwitchSpriteButtonWithStringID[] mRingButtons;
    private GameUISpriteIDButton mRingNextButton;
    private GameScreenshotCapture mGameScreenshotCapture;
    /// <summary>
    /// True from the creation of the capture object in ShowAward until OnScreenshotProcessFinished.
    /// While it is set, scene touches are refused and the back key goes to the capture.
    /// </summary>
    private bool mIsScreenshotCapturing;
    public string screenshotCaptureObjectPrefabName = "common_screenshot_capture";

    private GameObject mEnvironmentRootObj;

    private bool mHasWaitingContent;
    private Vector3 mExpectedMovePoint;

    private TallenorDressController mDressController;

    private Transform mDanceStarTrans;

    private GameObject mBackground;
    private GameObject mBackground2;
    private GameObject mHall;

    private GameObject mDanceDragEffect;
    private Mesh mCurLongDressMesh;
    private SkinnedMeshRenderer mCurSkinMeshRender;

    private ParticleSystem[] mParticles;
    private GameObject mExplosionParticlesParentObj;
    private ParticleSystem[] mExplosionParticles;
    private GameObject mHeartsPartticleParentObj;
    private ParticleSystem[] mHeartParticles;

    /// <summary>
    /// One-shot latches for the timed events in mEventTimes. StartDance clears them at the start of
    /// each run, so each event fires once per run.
    /// </summary>
    private bool mFristShowTime = false;
    private bool mFristShowTimeEnd = false;
    private bool mSecondShowTime = false;
    private bool mSecondShowTimeEnd = false;
    private bool mReadGo = false;
    private bool mFristRead321 = false;
    private bool mSecondShowRead321 = false;
    private bool mThirdShowRead321 = false;
    /// <summary>
    /// Records whether the combo effect was visible when a show time began, so the end of that show
    /// time can show it again.
    /// </summary>
    private bool mComboShowingBeforeShowtime = false;

    /// <summary>
    /// Seconds after mStartDanceTime at which the countdowns and show times fire; InitContent fills
    /// it. StartDance looks the keys up by exact string, so a key that differs by any character
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, float> mEventTimes;

    public GameObject danceNamePrefab;

    private string[] mPlayerName;

    private GameObject[] mDanceNameObjects;

    string[] mDanceName = { 
                              "Anna"
                          ,   "Betty"
                          ,   "Cindy"
                          ,   "Diana"
                          ,   "Emily"
                          ,   "Jenny"
                          ,   "Kate"
                          ,   "Lisa"
                          ,   "Susan"
                          ,   "Tracy"
                          ,   "Wendy"          
                          };

    private GameObject mCharacterShadowObject;
    private GameObject mPartyQueen;
    private GameObject mDanceRanking;

    private GameObject mFinalScoreMenuObj;
    private GameObject mFinalScoreMenuObj_01;

    private GameObject mSelectHardPopupObj;
    private GameObject mSelectHardPopupObj_Tutorial;

    private GameObject mShowTimeEffects;
    private GameObject mAwardEffects;
    private GameObject mFireWorkEffects;
    private GameObject mCongratulationEffects;

    private GameObject mReadGoObj;
    private GameObject mRead321Obj;

    /// <summary>
    /// Clip names that every dancer and the groom play in sequence during the dance. StartDance
    /// copies mDanceOrder1 into mCurDanceOrder.
    /// </summary>
    public string[] mDanceOrder1;
    public string[] mCurDanceOrder;
    /// <summary>
    /// Set when three misses in a row interrupt the main character. While it is set, she plays the
    /// interruption clip, her hand trails are hidden and new buttons get false as their second
    /// setup argument.
    /// </summary>
    private bool isAngery = false;

    /// <summary>
    /// Consecutive misses on buttons that could still be clicked. A hit resets it, and so does
    /// recovery from the interruption; reaching 3 starts the interruption.
    /// </summary>
    private int mMissCount = 0;

    private int mPerfectCount = 0;
    private int mCoolCount = 0;
    private int mGoodCount = 0;
    private int mCombo = 0;

    private GameObject mLHand;
    private GameObject mRHand;

    private GameObject mLHandTrail;
    private GameObject mRHandTrail;

    private GameObject mDanceScene;
    private GameObject mDanceSceneEffect;
    
    private GameUISwitchSpriteIDButton mPauseDance;
    private GameObject mHomeBtn;
    private GameUIScoreEffects mComboObj;
    private GameObject mAllComboObj;

    private UILabel mComboUILabel;

    private bool mDanceResult = false;

    string[] mBridemaidsdress = { "bridemaidsdress1", "bridemaidsdress2", "bridemaidsdress3" };
    string[] mBridemaidshair = { "bridemaidshair1", "bridemaidshair2", "bridemaidshair3" };
    /// <summary>
    /// One row per bridesmaid: column 0 holds the dress resource name and column 1 the hair.
    /// InitContent fills it, and CreateDancers reads row i - 1 for bridesmaid i.
    /// </summary>
    string[,] mBridemaidsCloth = new string[3, 2];
    int mFristIndex;
    int mScondIndex = 1;
    int mThirdIndex = 2;

    private Transform mGroomTrans;

    /// <summary>
    /// True until a miss. Each show-time start checks it to decide whether to show the all-combo
    /// badge, and each show-time end sets it back to true, so the next segment is judged on its
    /// own.
    /// </summary>
    private bool mAllCombo = true;

    /// <summary>
    /// Renderers that InitCharacters hid for the dance. CleanContent reactivates each one.
    /// </summary>
    private List<SkinnedMeshRenderer> mHideCategorys;
    private Dictionary<string, string> mBridemaidsDesigndCloth;

    private GameObject mDanceMask;

    public GameObject singleClickBtn;
    public GameObject doubleClickBtn;

    #region Public Properties
    public override ITallenorSceneManagerController MainController
    {
        // Besides storing the controller, builds mCharacterAnimPlayers and fills slot 0 from the
        // main character, adding the component when it is missing. The player stays disabled until
        // CleanContent enables it. This must run before InitContent, because InitCharacters calls
        // Play on slot 0.
        set
        {
            base.MainController = value;
            if (mGameMainController != null)
            {
                mCharacterAnimPlayers = new TallenorRoleIdleAnimationPlayer[mDancerNumber];
                mCharacterAnimPlayers[0] = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
                if (mCharacterAnimPlayers[0] == null)
                {
                    mCharacterAnimPlayers[0] = mCharacterTrans.gameObject.AddComponent<TallenorRoleIdleAnimationPlayer>();
                }
                mCharacterAnimPlayers[0].enabled = false;
            }
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// The one entry point for state changes. It stores the state, then starts the coroutine or
    /// call for it. None, Init, ShowScoreFinished, ShowFinishedScore and DanceFinished only record
    /// the value, which ProcessSceneTapAfterBase and ProcessBackEvent read later.
    /// </summary>
    private void ChangePlayStatus(PlayStatus pPlayStatus)
    {
        mPlayStatus = pPlayStatus;
        switch (mPlayStatus)
        {
            case PlayStatus.ShowStart:
                StartCoroutine(StartEntrance());
                break;
            case PlayStatus.ShowScore:
                StartCoroutine(ShowDressScore());
                break;
            case PlayStatus.SelectDanceHard:
                StartCoroutine(SelectDanceHard());
                break;
            case PlayStatus.Dance:
                InitDanceData();
                break;
            case PlayStatus.ShowFinishedScore:
                break;
            case PlayStatus.GetAwards:
                StartCoroutine(ShowAward());
                break;
        }
    }

    #region OverridedMethods

    protected override void Init()
    {
        base.Init();
        // Gets the shared data and the dress controller. It clears CopyDressStartPrepared, which
        // CreateDancers sets again once every dancer is dressed, then loads the dance level.
        mData = GameData.SharedData;

        mDressController = TallenorDressController.SharedController;
        mGameMainController.CopyDressStartPrepared = false;
        Application.LoadLevel(DanceLevelName);
    }

    protected override void Clean()
    {
        base.Clean();
    }

    protected override void InitSceneElementTypes()
    {
        base.InitSceneElementTypes();

        mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content;
    }

    protected override bool IsSceneReadyForExit
    {
        get
        {
            return base.IsSceneReadyForExit;
        }
    }

    /// <summary>
    /// Sets up a run. It clears the result flag, caches scene objects by name and tag, subscribes
    /// AddScore to button hits, picks the bridesmaid outfits, fills the event timetable and builds
    /// the characters. The show-time and award effects are switched off here, so they appear only
    /// when StartDance or ShowAward turns them on.
    /// </summary>
    protected override void InitContent()
    {
        base.InitContent();
        mDanceResult = false;
        ChangePlayStatus(PlayStatus.Init);

        m3DSceneRoot = GameObject.Find("3D_Scene_Root");
        mShowTimeEffects = GameObject.FindWithTag("ShowTimeEffect");
        mAwardEffects = GameObject.FindWithTag("BanJiangEffect");
        mDanceScene = GameObject.FindWithTag("DanceScene");
        mDanceSceneEffect = GameObject.FindWithTag("DanceSceneEffect");

        if (mShowTimeEffects != null)
        {
            mShowTimeEffects.SetActive(false);
        }
        if (mAwardEffects != null)
        {
            mAwardEffects.SetActive(false);
        }

        // Paired with the -= in CleanContent, so the handler is attached once per content
        // lifetime.
        DanceSceneButton.sendScore += AddScore;

        // Every bridesmaid gets the same dress, because tDressIndex is picked once, outside the
        // loop.
        string[] tBridemaidsdress = new string[mBridemaidsdress.Length];
        int tDressIndex = UnityEngine.Random.Range(0, mBridemaidsdress.Length);
        for (int i = 0; i < mBridemaidsdress.Length; i++)
        {
            tBridemaidsdress[i] = mBridemaidsdress[tDressIndex];
        }
        // Hair is the list rotated by a random shift, so each bridesmaid gets a different
        // hairstyle. With 3 entries and tHairShift 1: i = 0 gives -1 + 3 = 2 (hair3), i = 1 gives
        // 0 (hair1) and i = 2 gives 1 (hair2).
        string[] tBridemaidshair = new string[mBridemaidshair.Length];
        int tHairShift = UnityEngine.Random.Range(0, mBridemaidshair.Length);
        for (int i = 0; i < mBridemaidshair.Length; i++)
        {
            int tHairIndex = (i - tHairShift);
            if(tHairIndex < 0)
            {
                tHairIndex += mBridemaidshair.Length;
            }
            tBridemaidshair[i] = mBridemaidshair[tHairIndex];
        }

        // The bound of 3 matches the length of both name arrays and the three bridesmaids built in
        // InitCharacters.
        for (int i = 0; i < 3; i++)
        {
            mBridemaidsCloth[i, 0] = tBridemaidsdress[i];
            mBridemaidsCloth[i, 1] = tBridemaidshair[i];
        }

        // Times in seconds from mStartDanceTime. The first countdown and the first show time use
        // raw elapsed time. The later events subtract MiniStoreShowTime, so a store pause at the
        // end of the first show time pushes them back by its length.
        mEventTimes = new Dictionary<string, float>();
        mEventTimes.Add("firsShowtRead321",5f);
        mEventTimes.Add("firstShowTimeStart",33.33f);
        mEventTimes.Add("firstShowTimeEnd",48f);
        mEventTimes.Add("secondShowRead321",46f);
        mEventTimes.Add("secondShowTimeStart",66.8f);
        mEventTimes.Add("secondShowTimeEnd",84f);
        mEventTimes.Add("thirdShowRead321", 82.1f);
        InitCharacters();
    }

    /// <summary>
    /// Tears a run down. It stops the state and the audio, records the invitation use and the
    /// result, and restores the map music. It destroys the three bridesmaids after releasing their
    /// dress data, and restores the main character's transform, idle player and auto yaw. It then
    /// reactivates hidden renderers, frees assets and loads the empty level. base.CleanContent runs
    /// after this local cleanup and just before the level switch.
    /// </summary>
    protected override void CleanContent()
    {

        ChangePlayStatus(PlayStatus.None);
        mData.InvitationAddRemainingTimes(-1);

        mData.DanceSceneResult(mDanceResult);
        StopAnimFlowAudio();

        mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.CoverAndMap), true);

        if (mAnimFlowRoles != null)
        {
            // Slots 1 to 3 are the spawned bridesmaids. Slot 0 is the main character, which below
            // is only deactivated and reset, not destroyed.
            for (int i = 1; i < 4; i++)
            {
                if (TallenorDressController.SharedController != null)
                {
                    TallenorDressController.SharedController.CleanDressCharacter(mAnimFlowRoles[i].RoleObject.transform);
                }
                Destroy(mAnimFlowRoles[i].RoleObject);
            }
            mAnimFlowRoles = null;
        }

        if (singleClickBtn != null)
        {
            singleClickBtn = null;
        }

        if (doubleClickBtn != null)
        {
            doubleClickBtn = null;
        }

        if (mLHandTrail != null)
        {
            Destroy(mLHandTrail);
            mLHandTrail = null;
        }

        if (mRHandTrail != null)
        {
            Destroy(mRHandTrail);
            mRHandTrail = null;
        }

        // Turns the idle player that the MainController setter disabled back on.
        if (mCharacterAnimPlayers[0] != null)
        {
            mCharacterAnimPlayers[0].enabled = true;
        }

        if (mCharacterRootTrans != null)
        {
            // Undoes the auto-yaw switch-off made in InitCharacters.
            mCharacterRootTrans.GetComponent<WindowAutoYaw>().enabled = true;
        }

        if (mCharacterRootTrans != null)
        {
            mCharacterRootTrans.gameObject.SetActive(false);
        }

        if (mCharacterTrans != null)
        {
            mCharacterTrans.gameObject.SetActive(false);
            mCharacterTrans.localPosition = Vector3.zero;
            mCharacterTrans.localRotation = Quaternion.identity;
            mCharacterTrans.localScale = Vector3.one;
        }

        DanceSceneButton.sendScore -= AddScore;

        // Reverses the hiding done in InitCharacters, so the dressed categories are visible again.
        for (int h = 0; h < mHideCategorys.Count; h++)
        {
            if (mHideCategorys[h] != null)
            {
                mHideCategorys[h].gameObject.SetActive(true);
            }
        }
        // The project-level clean runs first, then Unity's sweep of unused assets and a garbage
        // collection pass, all before the switch to the empty level.
        TallenorGlobalDefs.CleanUnusedAssets();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        base.CleanContent();
        Application.LoadLevel("Empty");
    }

    #endregion

    /// <summary>
    /// Puts the main character at the origin with auto yaw off, refreshes its dress and hides the
    /// categories listed in danceHideCategorys. It then creates the name labels, the groom and the
    /// three bridesmaids, and attaches hand trails. Dressing the bridesmaids loads assets over
    /// several frames, so it continues in CreateDancers.
    /// </summary>
    void InitCharacters()
    {
        mCharacterRootTrans.gameObject.SetActive(true);
        mCharacterTrans.localPosition = new Vector3(0f, 0f, 0f);
        mCharacterTrans.localRotation = Quaternion.identity;
        mCharacterTrans.localScale = Vector3.one;
        mCharacterRootTrans.GetComponent<WindowAutoYaw>().enabled = false;
        mCharacterTrans.gameObject.SetActive(true);
        mDressController.UpdateStyleItems(false, true, true);

        mHideCategorys = new List<SkinnedMeshRenderer>();

        // Only categories that currently have a dressed renderer are hidden and remembered.
        // Categories without one are skipped.
        foreach (string category in mData.danceHideCategorys)
        {
            SkinnedMeshRenderer tRender = FindCurDressedStyleMeshRenderer(category);
            if (tRender != null)
            {
                tRender.gameObject.SetActive(false);
                mHideCategorys.Add(tRender);
            }
        }

        // Only slot 0 gets a real name. The bridesmaid labels show the empty strings set here.
        mPlayerName = new string[mDancerNumber];
        for (int i = 0; i < mPlayerName.Length; i++)
        {
            mPlayerName[i] = string.Empty;
        }

        mDanceScoreObj = new GameObject[mDancerNumber];
        mAnimFlowRoles = new TallenorAnimationFlowRole[mDancerNumber];
        mDanceNameObjects = new GameObject[mDancerNumber];

        mCharacterTrans.position = Vector3.zero;
        mAnimFlowRoles[0] = new TallenorAnimationFlowRole(mCharacterTrans.gameObject, mData.CharacterRootBoneName);
        mDanceNameObjects[0] = TallenorGlobalDefs.AddChild(m3DSceneRoot, null, danceNamePrefab);
        mPlayerName[0] = mData.CurrentPlayerDatas(mData.CurrentPlayerType).playerName;
        // The main character's floating label gets no text, and its z is set to 0.5.
        mDanceNameObjects[0].GetComponentInChildren<UILabel>().text = string.Empty;
        mDanceNameObjects[0].transform.localPosition = new Vector3(mDanceNameObjects[0].transform.localPosition.x, mDanceNameObjects[0].transform.localPosition.y, 0.5f);
        mCharacterAnimPlayers[0].GetComponent<Animation>().Play("breath_01");

        // The groom prefab and skin tint come from the groom data selected by CurrentGroomDress.
        // The tint is applied to the head and body renderers.
        GroomData tGroomData = mData.GetGroomDatas()[mData.CurrentGroomDress];
        mGroomTrans = AddDynamicChildObject<Transform>(m3DSceneRoot, Resources.Load(tGroomData.groomPerfab) as GameObject);

        SetSkinnedMeshRendererMainTextureColor(mGroomTrans, "head", tGroomData.groomSkinColor);
        SetSkinnedMeshRendererMainTextureColor(mGroomTrans, "body", tGroomData.groomSkinColor);

        mGroomTrans.localPosition = new Vector3(0f, 0f, 0f);

        mGroomTrans.name = "groom";
        mGroomTrans.GetComponent<Animation>().Play("breath_01");
        // Bridesmaids stand in a row behind the couple: tOffsetX = (i - 2) * 0.6 gives -0.6, 0 and
        // 0.6 for i = 1, 2 and 3, all at z = -0.5. Each name label takes the same x. Each idle
        // player stays disabled until ShowDressScore.
        for (int i = 1; i < mDancerNumber; i++)
        {
            float tOffsetX = (i - 2) * 0.6f;
            GameObject tDancerObj = AddDynamicChildObject<Transform>(m3DSceneRoot, dancerPrefab).gameObject;
            tDancerObj.transform.localPosition = new Vector3(tOffsetX, 0f, -0.5f);
            tDancerObj.name = "stooge " + i;

            mAnimFlowRoles[i] = new TallenorAnimationFlowRole(tDancerObj, "stooge");
            mCharacterAnimPlayers[i] = tDancerObj.AddComponent<TallenorRoleIdleAnimationPlayer>();
            mCharacterAnimPlayers[i].enabled = false;
            mCharacterAnimPlayers[i].GetComponent<Animation>().Play("banniang_stay");


            mDanceNameObjects[i] = TallenorGlobalDefs.AddChild(m3DSceneRoot, null, danceNamePrefab);
            mDanceNameObjects[i].GetComponentInChildren<UILabel>().text = mPlayerName[i];
            mDanceNameObjects[i].transform.localPosition = new Vector3(tOffsetX, mDanceNameObjects[i].transform.localPosition.y, mDanceNameObjects[i].transform.localPosition.z);
        }

        // Hand trails are parented to finger bones that are found by name. They stay hidden until
        // StartDance turns them on, and are hidden again during an interruption and after the
        // dance.
        mLHand = GameObject.Find("doll L Finger4");
        mRHand = GameObject.Find("doll R Finger4");

        mLHandTrail = TallenorGlobalDefs.AddChild(mLHand, Resources.Load("TrailBox", typeof(GameObject)) as GameObject);
        mRHandTrail = TallenorGlobalDefs.AddChild(mRHand, Resources.Load("TrailBox", typeof(GameObject)) as GameObject);

        mLHandTrail.SetActive(false);
        mRHandTrail.SetActive(false);
        StartCoroutine(CreateDancers());
    }

    /// <summary>
    /// Dresses each bridesmaid in turn with the shared dress controller. For each one it points the
    /// controller at her, prepares random items, waits until they are ready and applies them. It
    /// then overrides dress and hair with her row of mBridemaidsCloth, waits and applies again.
    /// SetDressCharacter changes the controller's target, so the loop runs one bridesmaid at a time
    /// and finally points the controller back at the main character before the entrance state
    /// starts.
    /// </summary>
    IEnumerator CreateDancers()
    {
        for (int i = 1; i < mDancerNumber; i++)
        {
            mDressController.SetDressCharacter(mAnimFlowRoles[i].RoleObject.transform, mData.CharacterRootBoneName);
            mDressController.PrepareRandomStyleItems(false);
            // Polled once per frame until the controller reports that every pending item is ready.
            while (!mDressController.AllWillAddedStyleItemsIsReady)
            {
                yield return new WaitForEndOfFrame();
            }
            mDressController.UpdateStyleItems(false, true, true);
            mBridemaidsDesigndCloth = new Dictionary<string, string>();
            // Row i - 1 because bridesmaids are numbered from 1 and the cloth table from 0.
            mBridemaidsDesigndCloth.Add("bridemaidsdress", mBridemaidsCloth[i - 1, 0]);
            mBridemaidsDesigndCloth.Add("bridemaidshair", mBridemaidsCloth[i - 1, 1]);
            mDressController.PrepareDesignStyleItems(mBridemaidsDesigndCloth);
            while (!mDressController.AllWillAddedStyleItemsIsReady)
            {
                yield return new WaitForEndOfFrame();
            }
            mDressController.UpdateStyleItems(false, true, true);
        }
        mDressController.SetDressCharacter(mCharacterTrans, mData.CharacterRootBoneName);
        mGameMainController.CopyDressStartPrepared = true;

        ChangePlayStatus(PlayStatus.ShowStart);
    }

    /// <summary>
    /// Entrance for bridesmaid pIndex, which runs from 1 to 3, using entrance data index pIndex -
    /// 1. The idle player is stopped first. The entrance clip plays, and after its length the
    /// matching cycle clip starts.
    /// </summary>
    IEnumerator PlayCharacterEntanceAnimation(int pIndex)
    {
        int tIndex = pIndex - 1;
        mCharacterAnimPlayers[pIndex].StopAnimation();
        mCharacterAnimPlayers[pIndex].enabled = false;
      
        mAnimFlowRoles[pIndex].RoleObject.GetComponent<Animation>().Play(mData.mCharacterDanceEntanceAnimDatas[tIndex].AnimName);

        float animDuration = mAnimFlowRoles[pIndex].RoleObject.GetComponent<Animation>().GetClip(mData.mCharacterDanceEntanceAnimDatas[tIndex].AnimName).length;
        yield return new WaitForSeconds(animDuration);

        mAnimFlowRoles[pIndex].RoleObject.GetComponent<Animation>().Play(mData.mCharacterDanceEntanceCycleAnimDatas[tIndex].AnimName);

    }

    private bool mIsEntranceAnimating = false;
    private GameObject mNo1ScoreTotalObj;

    /// <summary>
    /// Camera fly-in. mIsEntranceAnimating guards against re-entry. It waits for the scene
    /// transition, then copies the animated camera anchor onto the main camera each frame until the
    /// entrance clip ends, starting the bridesmaid and couple entrances part of the way through.
    /// Afterwards it hides the home button and moves to difficulty selection. If the scene is
    /// locked it stops here, and OnStoreProcessEvent restarts this state after a purchase.
    /// </summary>
    IEnumerator StartEntrance()
    {
        if (mIsEntranceAnimating)
        {
            yield break;
        }

        mIsEntranceAnimating = true;

        Transform tCameraEntranceTrans = GameObject.FindWithTag("CameraEntrance").transform;
        Transform tCameraEntrancePosTrans = GameObject.FindWithTag("CameraEntrance_Pos").transform;
        Transform tCameraEntranceFocusTrans = GameObject.FindWithTag("CameraEntrance_Focus").transform;

        GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Dance_Entrance), false);

        while (!mGameMainController.SceneSwitchTransitionFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        tCameraEntranceTrans.GetComponent<Animation>().Play();

        float tAnimClipLength = tCameraEntranceTrans.GetComponent<Animation>().GetClip("entrance").length;
        float tEntranceStartTime = Time.time;

        bool tPlayerEntranceAnimPlayed = false;

        while (tCameraEntranceTrans.GetComponent<Animation>().isPlaying)
        {
            // Dancer entrances start once 200/540 of the camera clip has passed, about 37 %; a 5.4
            // s clip starts them at 2 s. tPlayerEntranceAnimPlayed makes sure this happens only
            // once.
            if (Time.time - tEntranceStartTime > tAnimClipLength * 200.0f / 540f && !tPlayerEntranceAnimPlayed)
            {
                tPlayerEntranceAnimPlayed = true;

                for (int i = 1; i < mDancerNumber; i++)
                {
                    StartCoroutine(PlayCharacterEntanceAnimation(i));
                }
                StartCoroutine(BrideAndGroomEntranceAnim());
            }

            mMainCamera.transform.position = tCameraEntrancePosTrans.position;
            mMainCamera.transform.LookAt(tCameraEntranceFocusTrans);
            yield return new WaitForEndOfFrame();
        }
        if (TallenorGlobalDefs.Settings_MusicIsOn)
        {
            tCameraEntranceTrans.GetComponent<AudioSource>().Play();
        }

        // The home button is deactivated, and its tween sets its local x to -67.
        mHomeBtn.SetActive(false);
        iTween.MoveTo(mHomeBtn, iTween.Hash("position", new Vector3(-67f, mHomeBtn.transform.localPosition.y, mHomeBtn.transform.localPosition.z),
                                                           "islocal", true,
                                                           "time", 0.2f,
                                                           "easetype", iTween.EaseType.easeInOutElastic));
        mIsEntranceAnimating = false;

        if (!mSceneIsLocking)
        {
            ChangePlayStatus(PlayStatus.SelectDanceHard);
        }
    }

    /// <summary>
    /// Bride and groom play the same two clips together at the origin. The groom also switches to
    /// photo_001 after the length of the bride's first clip.
    /// </summary>
    IEnumerator BrideAndGroomEntranceAnim()
    {
        mGroomTrans.localPosition = new Vector3(0f, 0f, 0f);
        mCharacterTrans.localPosition = new Vector3(0f, 0f, 0f);

        mGroomTrans.GetComponent<Animation>().Play("photo_02_001");
        mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play("photo_02_001");
        AnimationClip tClip = mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().GetClip("photo_02_001");
        yield return new WaitForSeconds(tClip.length);
        mGroomTrans.GetComponent<Animation>().Play("photo_001");
        mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play("photo_001");
    }

    /// <summary>
    /// Shows the tutorial version of the popup on the first invitation, otherwise the normal one,
    /// scaling it up from 1 %. Its buttons (Dance_Beginner, Dance_Master) continue the flow in
    /// ProcessButtonClick. After one second the couple moves apart to x = ±0.25.
    /// </summary>
    IEnumerator SelectDanceHard()
    {
        PSDKAnimationScene("PopUp_Diffculty_Opened");
        mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.Dance_Select), true);
		mDanceMask.SetActive (true);

        if (mData.isFristOpenInvitation)
        {
            mSelectHardPopupObj_Tutorial.SetActive(true);
            iTween.ScaleFrom(mSelectHardPopupObj_Tutorial, iTween.Hash(
                                                           "scale", Vector3.one * 0.01f,
                                                           "time", 1.0f,
                                                           "easetype", iTween.EaseType.easeOutBounce));
        }
        else
        {
            mSelectHardPopupObj.SetActive(true);
            iTween.ScaleFrom(mSelectHardPopupObj, iTween.Hash(
                                "scale", Vector3.one * 0.01f,
                                "time", 1.0f,
                                "easetype", iTween.EaseType.easeOutBounce));
        }

        yield return new WaitForSeconds(1);

        mGroomTrans.localPosition = new Vector3(0.25f, 0f, 0f);
        mCharacterTrans.localPosition = new Vector3(-0.25f, 0f, 0f);
    }

    /// <summary>
    /// Creates the tutorial popup under the screen root and wires its buttons into the shared click
    /// handlers. It then lays a half-black screen mask whose collider takes touches meant for what
    /// lies behind. Dance_Tutorial_Close or the back key closes it, and both then start the dance.
    /// </summary>
    void ShowDanceTutorial()
    {

        mDanceTutorialObj = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject, mPopupDanceTutorial);
        iTween.ScaleFrom(mDanceTutorialObj, iTween.Hash(
                                               "scale", Vector3.one * 0.01f,
                                               "time", 1.0f,
                                               "easetype", iTween.EaseType.easeOutBack));

        GameUISpriteIDButton[] tSpriteButtons = mDanceTutorialObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton tSpriteButton in tSpriteButtons)
        {
            tSpriteButton.onWidgetClicked += OnSpriteButtonClicked;
            tSpriteButton.onWidgetPressed += OnSpriteButtonPressed;
        }

        if (mGameMainController != null)
        {
            mGameMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0.5f), 0.3f);
            mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = true;
        }
    }



    /// <summary>
    /// Reverses ShowDanceTutorial: destroys the popup and clears the mask and its collider. With no
    /// popup open, it only clears the mask.
    /// </summary>
    void HideDanceTutorial()
    {
        if (mDanceTutorialObj != null)
        {
            Destroy(mDanceTutorialObj);
            mDanceTutorialObj = null;
        }

        if (mGameMainController != null)
        {
            mGameMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0f), 0f);
            mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Award sequence. It computes the final rating first, so every later check uses it. Under a
    /// white fade it stops the idle players, loops clapping on the bridesmaids, plays the
    /// celebration clip on the couple and starts the camera and award animations. A rating of 0.45
    /// or higher turns on the effects and, after the camera clip, creates a screenshot capture
    /// whose shot is held back; ShowDressScore releases it later.
    /// </summary>
    IEnumerator ShowAward()
    {
        CalculateBrideScore();
        Transform tCameraCelebrateTrans = GameObject.FindWithTag("CameraCelebrate").transform;
        Transform tCameraCelebratePosTrans = GameObject.FindWithTag("CameraCelebrate_Pos").transform;
        Transform tCameraCelebrateFocusTrans = GameObject.FindWithTag("CameraCelebrate_Focus").transform;

        Transform tPositionAwardTrans = GameObject.FindWithTag("PositionAward").transform;

        mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.Dance_Finished), false);

        // Floating names are hidden for the awards. Dance_TryAgain turns them back on.
        for (int c = 0; c < mDanceNameObjects.Length; c++)
        {
            mDanceNameObjects[c].SetActive(false);
        }

        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.5f));

        for (int i = 0; i < mDancerNumber; i++)
        {
            mCharacterAnimPlayers[i].StopAnimation();
            mCharacterAnimPlayers[i].enabled = false;
        }

        // Starts at 1 because the main character gets her own clip below.
        for (int i = 1; i < mAnimFlowRoles.Length; i++)
        {
            mAnimFlowRoles[i].RoleAnimation.Play("clap");
            mAnimFlowRoles[i].RoleAnimation.wrapMode = WrapMode.Loop;
        }
        mGroomTrans.localPosition = new Vector3(0f, 0f, 0f);
        mCharacterTrans.localPosition = new Vector3(0f, 0f, 0f);
        
        mCharacterAnimPlayers[0].GetComponent<Animation>().Stop();
        mGroomTrans.GetComponent<Animation>().Stop();
        mAnimFlowRoles[0].RoleAnimation.GetComponent<Animation>().Play("shengli");
        mGroomTrans.GetComponent<Animation>().Play("shengli");

        tCameraCelebrateTrans.GetComponent<Animation>().Play();
        tPositionAwardTrans.GetComponent<Animation>().Play();
        if (mBrideScoreLevel >= 0.45f)
        {
            if (mAwardEffects != null)
            {
                mAwardEffects.SetActive(true);
            }
            if (mCongratulationEffects != null)
            {
                mCongratulationEffects.SetActive(true);
            }
            if (mFireWorkEffects != null)
            {
                mFireWorkEffects.SetActive(true);
            }
        }
        yield return new WaitForSeconds(0.3f);
        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.5f));
        if (TallenorGlobalDefs.Settings_MusicIsOn)
        {
            tCameraCelebrateTrans.GetComponent<AudioSource>().Play();
        }

        mMainCamera.transform.position = Vector3.zero;

        // Same follow loop as the entrance: the main camera copies the animated anchor's position
        // and aim each frame until the clip ends.
        while (tCameraCelebrateTrans.GetComponent<Animation>().isPlaying)
        {
            mMainCamera.transform.position = tCameraCelebratePosTrans.position;
            mMainCamera.transform.LookAt(tCameraCelebrateFocusTrans);
            yield return new WaitForEndOfFrame();
        }

        if (mBrideScoreLevel >= 0.45f)
        {
            // A capture left over from an earlier run is only logged. The field is then replaced
            // by the new capture.
            if (mGameScreenshotCapture != null)
            {
                Debug.LogWarning("mGameScreenshotCapture is not null !!");
            }

            GameObject tCaptureObject = Instantiate(Resources.Load(screenshotCaptureObjectPrefabName)) as GameObject;
            if (tCaptureObject != null)
            {
                mGameScreenshotCapture = tCaptureObject.GetComponent<GameScreenshotCapture>();
                mGameScreenshotCapture.delayShotCapture = true;
                mGameScreenshotCapture.onScreenshotProcessFinished += OnScreenshotProcessFinished;
                mIsScreenshotCapturing = true;
            }
        }
        yield return new WaitForSeconds(1f);
        ChangePlayStatus(PlayStatus.ShowScore);
    }

    /// <summary>
    /// Score card. It fades, turns off the award effects, gives the bridesmaids idle poses, places
    /// the camera and starts the couple's photo poses, then shows the score panel. Labels appear
    /// one at a time, 0.3 s apart, the total counts up, the star clip is chosen from the rating and
    /// a new high score is saved. After three more seconds, a rating of 0.45 or higher releases the
    /// screenshot and marks success; any lower rating goes straight to the map through
    /// OnScreenshotProcessFinished.
    /// </summary>
    IEnumerator ShowDressScore()
    {
        mData.canShowRetausPopup = true;
        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.5f));
        if (mBrideScoreLevel >= 0.45f)
        {
            if (mAwardEffects != null)
            {
                mAwardEffects.SetActive(false);
            }
            if (mCongratulationEffects != null)
            {
                mCongratulationEffects.SetActive(false);
            }
            if (mFireWorkEffects)
            {
                mFireWorkEffects.SetActive(false);
            }
        }
        for (int i = 1; i < mDancerNumber; i++)
        {
            mCharacterAnimPlayers[i].enabled = true;
            mCharacterAnimPlayers[i].UpdateAnimationDatas(mData.CharacterDancePoseAnimPlayerData, true, true);
        }

        mMainCamera.transform.localPosition = new Vector3(0, 0.3f, 1.8f);
        StartCoroutine(PlayAnimOnScoreLink());

        yield return new WaitForSeconds(0.3f);
        mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.Dance_Finished), false);

        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.5f));
        mDanceMask.SetActive (true);
        mFirstScore = mAnimFlowRoles[0].RoleObject;

        mScorePositionObj = GameObject.FindWithTag("DanceScorePos");

        mNo1ScoreTotalObj = TallenorGlobalDefs.AddChild(mScorePositionObj, Resources.Load("UI - GameObject - ScoreTotal - NO1", typeof(GameObject)) as GameObject);
        mNo1ScoreTotalObj.transform.localPosition = new Vector3(1000f, 0f, 0f);
        if (TallenorGlobalDefs.Settings_MusicIsOn)
        {
            mNo1ScoreTotalObj.GetComponent<AudioSource>().Play();
        }
        GameObject tNewHighObj = mNo1ScoreTotalObj.transform.Find("UI - Sprite - NewHigh").gameObject;
        tNewHighObj.SetActive(false);

        UILabel tScoreLabalDance = mNo1ScoreTotalObj.transform.Find("UI - Label - ScoreDance").GetComponent<UILabel>();
        UILabel tScoreLabalDressUp = mNo1ScoreTotalObj.transform.Find("UI - Label - ScoreDressUp").GetComponent<UILabel>();
        UILabel tScoreLabalMakeUp = mNo1ScoreTotalObj.transform.Find("UI - Label - ScoreMakeUp").GetComponent<UILabel>();
        UILabel tScoreLabalSpa = mNo1ScoreTotalObj.transform.Find("UI - Label - ScoreSpa").GetComponent<UILabel>();
        UILabel tScoreLabalTotal = mNo1ScoreTotalObj.transform.Find("UI - Label - ScoreTotal").GetComponent<UILabel>();

        // Every value is written now but stays hidden; the labels are enabled one at a time below.
        tScoreLabalDance.text = mBrideDanceScore.ToString();
        tScoreLabalDressUp.text = mBrideDressScore.ToString();
        tScoreLabalMakeUp.text = mBrideMakeupScore.ToString();
        tScoreLabalSpa.text = mBrideSPAScore.ToString();
        tScoreLabalTotal.text = "0";

        tScoreLabalDance.enabled = false;
        tScoreLabalDressUp.enabled = false;
        tScoreLabalMakeUp.enabled = false;
        tScoreLabalSpa.enabled = false;
        tScoreLabalTotal.enabled = false;

        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(0.3f);
        tScoreLabalDance.enabled = true;

        yield return new WaitForSeconds(0.3f);
        tScoreLabalDressUp.enabled = true;

        yield return new WaitForSeconds(0.3f);
        tScoreLabalMakeUp.enabled = true;

        yield return new WaitForSeconds(0.3f);
        tScoreLabalSpa.enabled = true;
        tScoreLabalTotal.enabled = true;

        // The total counts up at tCount / 1.8 points per second, so it reaches the total in about
        // 1.8 s whatever its size. A total of 600 rises by about 333 per second, and the last step
        // is clamped to the exact value. A total of 0 skips the loop and leaves "0" showing.
        float tCount = mBrideTotalScore;
        float tCountScore = 0;

        AudioSource tSource = tScoreLabalTotal.transform.GetComponentInChildren<AudioSource>();
        if (TallenorGlobalDefs.Settings_MusicIsOn)
        {
            tSource.Play();
        }
        while (tCountScore < tCount)
        {

            tCountScore = tCountScore + Time.deltaTime * tCount / 1.8f;
            if (tCountScore > tCount)
            {
                tCountScore = tCount;
            }

            tScoreLabalTotal.text = ((int)tCountScore).ToString();
            yield return new WaitForEndOfFrame();
        }
        tSource.Stop();

        yield return new WaitForSeconds(0.3f);
        Animation tStarAnim = mNo1ScoreTotalObj.transform.Find("UI - Obj - Stars").GetComponent<Animation>();

        // Star clip by rating, checked from the top: 0.9 and up, 0.75, 0.68, 0.6, 0.53, 0.45, 0.2,
        // then anything lower. A total of 420 out of 840 gives 0.5, which falls in the 0.45 band
        // and plays Dance_UI_Star2_5.
        if (mBrideScoreLevel >= 0.9)
        {
            tStarAnim.Play("Dance_UI_Star5");
        }
        else if (mBrideScoreLevel >= 0.75)
        {
            tStarAnim.Play("Dance_UI_Star4_5");
        }
        else if (mBrideScoreLevel >= 0.68)
        {
            tStarAnim.Play("Dance_UI_Star4");
        }
        else if (mBrideScoreLevel >= 0.6)
        {
            tStarAnim.Play("Dance_UI_Star3_5");
        }
        else if (mBrideScoreLevel >= 0.53)
        {
            tStarAnim.Play("Dance_UI_Star3");
        }
        else if (mBrideScoreLevel >= 0.45)
        {
            tStarAnim.Play("Dance_UI_Star2_5");
        }
        else if (mBrideScoreLevel >= 0.2)
        {
            tStarAnim.Play("Dance_UI_Star2");
        }
        else
        {
            tStarAnim.Play("Dance_UI_Star1");
        }

        yield return new WaitForSeconds(1f);

        // PlayerPrefs.GetInt returns 0 for a missing key, so on the first run any positive total
        // counts as a new high score. Only a strictly greater total replaces the stored value.
        int tHighScore = PlayerPrefs.GetInt("HighScore");
        if (mBrideTotalScore > tHighScore)
        {
            tNewHighObj.SetActive(true);
            if (TallenorGlobalDefs.Settings_MusicIsOn)
            {
                tNewHighObj.GetComponent<AudioSource>().Play();
            }
            iTween.ScaleFrom(tNewHighObj, iTween.Hash(
                                              "scale", Vector3.one * 10,
                                              "time", 0.3f,
                                              "easetype", iTween.EaseType.easeOutCubic));

            yield return new WaitForSeconds(0.3f);
            PlayerPrefs.SetInt("HighScore", mBrideTotalScore);
            mData.SaveRecord();
        }

        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.5f));
        // From here on a scene tap restarts GetAwards through ProcessSceneTapAfterBase, while the
        // state is still ShowScoreFinished.
        ChangePlayStatus(PlayStatus.ShowScoreFinished);
        yield return new WaitForSeconds(3f);

        mDanceMask.SetActive (false);
        // Only a passing rating sets mDanceResult, which CleanContent passes to DanceSceneResult.
        if (mBrideScoreLevel >= 0.45f)
        {
            if (mGameScreenshotCapture != null)
            {
                mGameScreenshotCapture.delayShotCapture = false;
            }
            mDanceResult = true;
        }
        else
        {
            OnScreenshotProcessFinished();
        }
    }

    /// <summary>
    /// Waits one frame, then plays photo_001 on the couple, and after the length of the main
    /// character's clip switches both to photo_003.
    /// </summary>
    IEnumerator PlayAnimOnScoreLink()
    {
        yield return new WaitForEndOfFrame();
        mGroomTrans.GetComponent<Animation>().Play("photo_001");
        mCharacterTrans.GetComponent<Animation>().Play("photo_001");
        AnimationClip tAnimclip = mCharacterTrans.GetComponent<Animation>().GetClip("photo_001");
        yield return new WaitForSeconds(tAnimclip.length);
        mGroomTrans.GetComponent<Animation>().Play("photo_003");
        mCharacterTrans.GetComponent<Animation>().Play("photo_003");
    }

    /// <summary>
    /// Maps a dancer to a world point for the UI camera on the same screen column. It projects the
    /// dancer to screen space, zeroes the screen y and z, converts the point back through the UI
    /// camera and zeroes the world y. Bridesmaids 1 and 2 are moved 0.1 left and right.
    /// </summary>
    Vector3 MainCameraWordPosToUiCameraWordPos(Transform pDancerTrans)
    {
        Vector3 tRolePos = pDancerTrans.position;
        Vector3 tScreenPos = mMainCamera.WorldToScreenPoint(pDancerTrans.position);
        tScreenPos.y = 0;
        tScreenPos.z = 0;
        Camera tuiCamera = mMainController.SceneUIRootTrans.GetComponent<Camera>();
        Vector3 tNameUiPos = tuiCamera.ScreenToWorldPoint(tScreenPos);
        tNameUiPos.y = 0;
        if (pDancerTrans == mAnimFlowRoles[1].RoleObject.transform)
        {
            tNameUiPos.x -= 0.1f;
        }
        else if (pDancerTrans == mAnimFlowRoles[2].RoleObject.transform)
        {
            tNameUiPos.x += 0.1f;
        }

        return tNameUiPos;
    }

    /// <summary>
    /// Prepares a dance run. It caches the show-time, camera and label objects by tag or name,
    /// shows the player's name and current score, then starts loading the chosen button file from
    /// StreamingAssets. The dance itself begins in DanceDataDownloadFinished.
    /// </summary>
    void InitDanceData()
    {
        mShowTime = GameObject.FindWithTag("DanceShowTime");
        mShowTimeParticles = mShowTime.GetComponentsInChildren<ParticleSystem>();

        mCameraDanceTrans = GameObject.FindWithTag("CameraDance").transform;
        mCameraDancePosTrans = GameObject.FindWithTag("CameraDance_Pos").transform;
        mCameraDanceFocusTrans = GameObject.FindWithTag("CameraDance_Focus").transform;

        mCocoName = GameObject.Find("Label - Coco").GetComponent<UILabel>();

        mCocoScoreLabel = GameObject.Find("Label - Coco - Score").GetComponent<UILabel>();

        mDanceScoreObj[0] = GameObject.Find("Score - Coco");

        mCocoName.text = mPlayerName[0];

        mCocoScoreLabel.text = mDancerScores[0].ToString();

        mDancePositionObj = GameObject.FindWithTag("DanceButtonPos");
        TallenorDanceDataManager tDataManager = new TallenorDanceDataManager();
        string tFilePath = System.IO.Path.Combine(Application.streamingAssetsPath, mDanceDataFile);

        StartCoroutine(tDataManager.DownloadDanceData(tFilePath, DanceDataDownloadFinished));
    }

    /// <summary>
    /// Callback from the loader. When the data is missing, or AppDatas is null or empty, it logs a
    /// warning and returns without starting a dance. Otherwise it resets the dance cursor and sets
    /// mDanceHighScore to three points per entry (100 entries give 300), then starts StartDance.
    /// </summary>
    void DanceDataDownloadFinished(TallenorDanceButtonIndexData pIndexData)
    {
        if (pIndexData == null)
        {
            Debug.LogWarning(this.GetType() + "->DanceDataDownloadFinished: index data download failed.");
            return;
        }

        if (pIndexData.AppDatas == null || pIndexData.AppDatas.Length <= 0)
        {
            Debug.LogWarning(this.GetType() + "->DanceDataDownloadFinished: can NOT get app datas.");
            return;
        }
        mDanceIndexData = pIndexData;
        mIsDancing = false;
        mStartDanceTime = 0f;
        mCurDanceBtnIndex = 0;
        mDanceHighScore = mDanceIndexData.AppDatas.Length * 3;
        StartCoroutine(StartDance());
    }

    /// <summary>
    /// Main dance loop. It clears the first-invitation flags, fades, slides the pause button in and
    /// resets the per-run state. Then, every 0.01 s of scaled time, it keeps the camera on its
    /// animated anchor, starts the next clip on each performer that has finished, spawns buttons
    /// that are due, applies the three-miss interruption and fires the timed events. When
    /// bridesmaid 1 has used every clip and stopped, it clears the dance UI and moves to GetAwards.
    /// </summary>
    IEnumerator StartDance()
    {
        mData.SetNextDailyPresentStartTime();
        if (mData.isFristOpenInvitation)
        {
            mData.FirstFromDance = true;
            mData.isFristOpenInvitation = false;
            // The flags are saved to PlayerPrefs as well, so the tutorial popup and its variant
            // are not shown again after a restart.
            PlayerPrefs.SetInt("isFristOpenInvitation", 0);
            mData.FirstFromCover = false;
            PlayerPrefs.SetInt("FirstFromCover", 0);
        }

        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.5f));

        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.5f));

        // Slides the pause button in to local x = 67. The end of the dance slides it back to -67.
        iTween.MoveTo(mPauseDance.gameObject, iTween.Hash("position", new Vector3(67f, mPauseDance.transform.localPosition.y, mPauseDance.transform.localPosition.z),
                                                           "islocal", true,
                                                           "time", 0.2f,
                                                           "easetype", iTween.EaseType.easeInOutElastic));
        // Next clip index for each performer: 0 to 3 for mAnimFlowRoles, 4 for the groom.
        int[] tCurDanceOrderNumber = new int[5];

        // DanceDataDownloadFinished clears mIsDancing, so each fresh download takes this branch
        // and resets the run.
        if (!mIsDancing)
        {
            mCurDanceOrder = mDanceOrder1;
            GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Dance_Music), false);

            for (int i = 0; i < mDancerNumber; i++)
            {
                mCharacterAnimPlayers[i].StopAnimation();
                mCharacterAnimPlayers[i].enabled = false;
            }

            mCameraDanceTrans.GetComponent<Animation>().Play();

            mIsDancing = true;
            mStartDanceTime = Time.time;
            mCurDanceBtnIndex = 0;
            mFristShowTime = false;
            mFristShowTimeEnd = false;
            mSecondShowTime = false;
            mSecondShowTimeEnd = false;
            mSecondShowRead321 = false;
            mThirdShowRead321 = false;
            mFristRead321 = false;
            mReadGo = false;
            isAngery = false;
            mMissCount = 0;
            mCombo = 0;
            mAllCombo = true;
            MiniStoreShowTime = 0f;
            mDanceResult = false;

            mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_Appear");

            mLHandTrail.SetActive(true);
            mRHandTrail.SetActive(true);
        }

        // Bridesmaid 1 is the clock for the whole dance. The loop runs while she still has clips
        // queued or is playing her last one.
        while (tCurDanceOrderNumber[1] < mCurDanceOrder.Length || mAnimFlowRoles[1].RoleObject.GetComponent<Animation>().isPlaying)
        {
            mMainCamera.transform.position = mCameraDancePosTrans.position;
            mMainCamera.transform.LookAt(mCameraDanceFocusTrans.position);
            if (!mReadGoObj.GetComponent<Animation>().isPlaying)
            {
                mReadGoObj.SetActive(false);
            }
            if (!mRead321Obj.GetComponent<Animation>().isPlaying)
            {
                mRead321Obj.SetActive(false);
            }
            if (isAngery)
            {
                string tName = null;
                // Recovery: when the interruption clip ends, the main character rejoins by taking
                // bridesmaid 1's clip index, then her current clip name and normalizedTime, so
                // both are in step again. The miss streak and the trails are reset too.
                if (!mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().isPlaying)
                {
                    isAngery = false;
                    mLHandTrail.SetActive(true);
                    mRHandTrail.SetActive(true);
                    mMissCount = 0;
                    // When bridesmaid 1's clip has just ended too, none matches: both start her next
                    // clip below.
                    tCurDanceOrderNumber[0] = tCurDanceOrderNumber[1];
                    foreach (string animName in mCurDanceOrder)
                    {
                        if (mAnimFlowRoles[1].RoleObject.GetComponent<Animation>().IsPlaying(animName))
                        {
                            tName = animName;
                            break;
                        }
                    }
                    if (tName != null)
                    {
                        float tnormalizedTime = mAnimFlowRoles[1].RoleObject.GetComponent<Animation>()[tName].normalizedTime;
                        mAnimFlowRoles[0].RoleObject.GetComponent<Animation>()[tName].normalizedTime = tnormalizedTime;
                        mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play(tName);
                    }
                }
            }

            // Each performer that has finished a clip starts the next one in mCurDanceOrder and
            // moves its own index forward. Index 4 drives the groom's Animation instead of a role.
            for (int i = 0; i < 5; i++)
            {

                if (i == 4)
                {
                    if (!mGroomTrans.GetComponent<Animation>().isPlaying)
                    {
                        mGroomTrans.GetComponent<Animation>().Play(mCurDanceOrder[tCurDanceOrderNumber[i]]);
                        tCurDanceOrderNumber[i]++;
                    }

                }
                else
                {
                    if (!mAnimFlowRoles[i].RoleObject.GetComponent<Animation>().isPlaying)
                    {
                        mAnimFlowRoles[i].RoleObject.GetComponent<Animation>().Play(mCurDanceOrder[tCurDanceOrderNumber[i]]);
                        tCurDanceOrderNumber[i]++;
                    }
                }
            }

            // Spawns each entry one second before its ShowTime, measured against elapsed time
            // minus the store pause; with no pause, ShowTime 10 spawns at 9 s. Because this is a
            // while loop, several overdue entries are all spawned after a long frame.
            while (mCurDanceBtnIndex < mDanceIndexData.AppDatas.Length &&
                   mDanceIndexData.AppDatas[mCurDanceBtnIndex].ShowTime - 1f <= Time.time - mStartDanceTime - MiniStoreShowTime)
            {
                if (mDanceIndexData.AppDatas[mCurDanceBtnIndex].oneButtonClickDatas != null)
                {
                    foreach (TallenorDanceOneButtonClickData tData in mDanceIndexData.AppDatas[mCurDanceBtnIndex].oneButtonClickDatas)
                    {
                        DanceSceneButtonClick tDanceSceneButtonClick = TallenorGlobalDefs.AddChild(mDancePositionObj, singleClickBtn).GetComponent<DanceSceneButtonClick>();
                        tDanceSceneButtonClick.Init();
                        tDanceSceneButtonClick.SetButtonPosition(tData, !isAngery);
                        // With music off, every UIPlaySound on the new button is disabled, so the
                        // button plays no sound.
                        if (!TallenorGlobalDefs.Settings_MusicIsOn)
                        {
                            UIPlaySound[] tButtonSounds = tDanceSceneButtonClick.GetComponentsInChildren<UIPlaySound>();
                            foreach (UIPlaySound tButtonSound in tButtonSounds)
                            {
                                tButtonSound.enabled = false;
                            }
                        }
                    }
                }

                if (mDanceIndexData.AppDatas[mCurDanceBtnIndex].twoButtonClickDatas != null)
                {
                    foreach (TallenorDanceTwoButtonClickData tData in mDanceIndexData.AppDatas[mCurDanceBtnIndex].twoButtonClickDatas)
                    {
                        DanceSceneButtonDoubleClick tDanceSceneButtonDoubleClick = TallenorGlobalDefs.AddChild(mDancePositionObj.gameObject, doubleClickBtn).GetComponent<DanceSceneButtonDoubleClick>();
                        tDanceSceneButtonDoubleClick.init();
                        tDanceSceneButtonDoubleClick.setButtonPosition(tData, !isAngery);
                        if (!TallenorGlobalDefs.Settings_MusicIsOn)
                        {
                            UIPlaySound[] tButtonSounds = tDanceSceneButtonDoubleClick.GetComponentsInChildren<UIPlaySound>();
                            foreach (UIPlaySound tButtonSound in tButtonSounds)
                            {
                                tButtonSound.enabled = false;
                            }
                        }
                    }
                }
                mCurDanceBtnIndex++;
            }

            // Three misses in a row start the interruption clip and hide the hand trails.
            // mMissCount is cleared only on recovery or a hit, so this check keeps matching on
            // each pass until then.
            if (mMissCount >= 3)
            {
                mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play("daduan");
                isAngery = true;
                mLHandTrail.SetActive(false);
                mRHandTrail.SetActive(false);
            }

            // Each timed event compares elapsed time with its entry in mEventTimes and sets its
            // latch, so it fires once.
            if (Time.time - mStartDanceTime >= mEventTimes["firsShowtRead321"] && !mFristRead321)
            {
                mFristRead321 = true;
                mRead321Obj.SetActive(true);
                mRead321Obj.GetComponent<Animation>().Play();
            }

            // Show-time start: records whether the combo effect is showing and hides it, shows the
            // all-combo badge if nothing was missed, plays the show-time banner, sound and
            // particles, and hides the ranking.
            if (Time.time - mStartDanceTime >= mEventTimes["firstShowTimeStart"] && !mFristShowTime)
            {
                mIsShowTimed = true;
                mComboShowingBeforeShowtime = mComboObj.IsEffectShowing();
                mComboObj.hideEffect();
                if (mAllCombo)
                {
                    mAllComboObj.SetActive(true);
                    mAllComboObj.GetComponent<Animation>().Play("Dance_UI_ShowAllCombo");
                }
                mFristShowTime = true;
                if (mShowTimeEffects != null)
                {
                    mShowTimeEffects.SetActive(true);
                }
                mShowTime.GetComponent<Animation>().Play("Dance_UI_ShowTime_Appear");
                if (TallenorGlobalDefs.Settings_MusicIsOn)
                {
                    mShowTime.GetComponent<AudioSource>().Play();
                }
                foreach (ParticleSystem tPar in mShowTimeParticles)
                {
                    tPar.Play();
                }
                mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_DisAppear");
            }

            // Show-time end: restores the combo effect if it was showing, hides the badge, resets
            // the all-combo tracking and shows the ranking again.
            if (Time.time - mStartDanceTime >= mEventTimes["firstShowTimeEnd"] && !mFristShowTimeEnd)
            {
                mIsShowTimed = false;
                if (mComboShowingBeforeShowtime)
                {
                    mComboObj.showEffect();
                }
                if (mAllCombo)
                {
                    mAllComboObj.SetActive(false);
                }
                mAllCombo = true;
                mFristShowTimeEnd = true;
                if (mShowTimeEffects != null)
                {
                    mShowTimeEffects.SetActive(false);
                }
                mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_Appear");
                // Runs only while the one-time flag is set (FristShowTimeEndOpenMiniStore clears
                // it in PlayerPrefs) and the groom dress scene is not yet released. It waits for
                // the ranking to appear, pauses, freezes the dance camera clip and opens the mini
                // store. MiniStoreShowTime first holds the time the store opened, then the store
                // time plus the one-second wait; a 20 s visit moves the second show time to 66.8 +
                // 21 = 87.8 s of raw elapsed time.
                if (mData.isFristShowTimeEndOpenMiniStore && !mData.IsSceneReleasedAllowEnter(GameSceneId.GroomDress))
                {
                    while (mDanceRanking.GetComponent<Animation>().IsPlaying("Dance_UI_Ranking_Appear"))
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    mPaused = true;
                    isShowMiniStore = true;
                    MiniStoreShowTime = Time.time;
                    mCameraDanceTrans.GetComponent<Animation>()["dance"].speed = 0f;
                    yield return StartCoroutine(FristShowTimeEndOpenMiniStore());
                    mCameraDanceTrans.GetComponent<Animation>()["dance"].speed = 1f;
                    yield return new WaitForSeconds(1f);
                    MiniStoreShowTime = Time.time - MiniStoreShowTime;
                    mGameMainController.ResumeBgMusic();
                    mPaused = false;
                }
            }

            // From here on, elapsed time does not count the store pause.
            if (Time.time - mStartDanceTime - MiniStoreShowTime >= mEventTimes["secondShowRead321"] && !mSecondShowRead321)
            {
                mSecondShowRead321 = true;
                mRead321Obj.SetActive(true);
                mRead321Obj.GetComponent<Animation>().Play();
            }

            if (Time.time - mStartDanceTime - MiniStoreShowTime >= mEventTimes["secondShowTimeStart"] && !mSecondShowTime)
            {
                mIsShowTimed = true;
                mComboShowingBeforeShowtime = mComboObj.IsEffectShowing();
                mComboObj.hideEffect();
                if (mAllCombo)
                {
                    mAllComboObj.SetActive(true);
                    mAllComboObj.GetComponent<Animation>().Play("Dance_UI_ShowAllCombo");
                }
                mSecondShowTime = true;
                if (mShowTimeEffects != null)
                {
                    mShowTimeEffects.SetActive(true);
                }
                mShowTime.GetComponent<Animation>().Play("Dance_UI_ShowTime_Appear");
                if (TallenorGlobalDefs.Settings_MusicIsOn)
                {
                    mShowTime.GetComponent<AudioSource>().Play();
                }
                foreach (ParticleSystem tPar in mShowTimeParticles)
                {
                    tPar.Play();
                }
                mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_DisAppear");
            }

            // Mirrors the end of the first show time, without the store.
            if (Time.time - mStartDanceTime - MiniStoreShowTime >= mEventTimes["secondShowTimeEnd"] && !mSecondShowTimeEnd)
            {
                mIsShowTimed = false;
                if (mComboShowingBeforeShowtime)
                {
                    mComboObj.showEffect();
                }
                if (mAllCombo)
                {
                    mAllComboObj.SetActive(false);
                }
                mAllCombo = true;
                mSecondShowTimeEnd = true;
                mShowTimeEffects.SetActive(false);
                mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_Appear");
            }

            if (Time.time - mStartDanceTime - MiniStoreShowTime >= mEventTimes["thirdShowRead321"] && !mThirdShowRead321)
            {
                mThirdShowRead321 = true;
                mRead321Obj.SetActive(true);
                mRead321Obj.GetComponent<Animation>().Play();
            }

            yield return new WaitForSeconds(0.01f);
        }

        // After the loop: the camera sound plays, the ranking is hidden, the trails and combo UI
        // are turned off, the pause button slides out, and one frame later the state moves to
        // GetAwards.
        if (TallenorGlobalDefs.Settings_MusicIsOn)
        {
            mCameraDanceTrans.GetComponent<AudioSource>().Play();
        }
        mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_DisAppear");

        mLHandTrail.SetActive(false);
        mRHandTrail.SetActive(false);
        mComboObj.hideEffect();
        mAllComboObj.SetActive(false);

        iTween.MoveTo(mPauseDance.gameObject, iTween.Hash("position", new Vector3(-67f, mPauseDance.transform.localPosition.y, mPauseDance.transform.localPosition.z),
                                                          "islocal", true,
                                                          "time", 0.2f,
                                                          "easetype", iTween.EaseType.easeInOutElastic));

        yield return new WaitForEndOfFrame();
        ChangePlayStatus(PlayStatus.GetAwards);
    }

    /// <summary>
    /// Reports a product click only when the button name contains "full", ignoring case.
    /// </summary>
    void OnStoreProductButtonClick(string pBtnName)
    {
        if (pBtnName.ToLower().Contains("full"))
        {
            PSDKAnimationScene("PopUp_Buy_Click_FV");
        }
    }

    void OnStoreProcressButtonClick(GameStoreController.EventState pStatus) 
    {
        if (pStatus == GameStoreController.EventState.Closed)
        {
            PSDKAnimationScene("PopUp_Buy_Close");
        }
    }


    /// <summary>
    /// Set when the mini store opens. FristShowTimeEndOpenMiniStore waits until
    /// OnSceneLockMaskProcessFinished clears it, and while it is set ProcessBackEvent sends the
    /// back key to the lock mask.
    /// </summary>
    private bool isShowMiniStore;
    /// <summary>
    /// Store pause: holds Time.time while the store is open, then its length. The later dance
    /// events subtract it from elapsed time.
    /// </summary>
    private float MiniStoreShowTime;
    private GameSceneLockMask mGameSceneLockMask;
    /// <summary>
    /// Final scores. mBrideDanceScore follows mDancerScores[0] through AddScore;
    /// CalculateBrideScore reads the other three from GameScoreManager. mBrideScoreLevel is the
    /// total divided by the maximum.
    /// </summary>
    int mBrideTotalScore;
    int mBrideDanceScore;
    int mBrideDressScore;
    int mBrideMakeupScore;
    int mBrideSPAScore;
    float mBrideScoreLevel;

    /// <summary>
    /// Opens the mini store once. It pauses the music, clears and saves the one-time flag,
    /// subscribes to store events for reporting, and creates the scene lock mask set to
    /// ShowMiniStoreFirst. It then waits frame by frame while isShowMiniStore stays true.
    /// </summary>
    IEnumerator FristShowTimeEndOpenMiniStore()
    {
        mGameMainController.PauseBgMusic();
        mData.isFristShowTimeEndOpenMiniStore = false;
        PlayerPrefs.SetInt("isFristShowTimeEndOpenMiniStore", 0);

        PSDKAnimationScene("PopUp_Buy_Opened");

        GameStoreController.SharedController.onStoreProductButtonClickEvent += OnStoreProductButtonClick;
        GameStoreController.SharedController.onStoreProcressButtonClickEvent += OnStoreProcressButtonClick;

        // The prefab name comes from the base class. If loading or instantiating gives null, no
        // mask is made, but the wait below still runs.
        GameObject sceneLockMaskObject = Instantiate(Resources.Load(sceneLockMaskObjectPrefabName)) as GameObject;
        if (sceneLockMaskObject != null)
        {
            mGameSceneLockMask = sceneLockMaskObject.GetComponent<GameSceneLockMask>();
            mGameSceneLockMask.OwenerSceneId = GameSceneId.Dance;
            mGameSceneLockMask.mSelfLockMaskType = GameSceneLockMaskType.ShowMiniStoreFirst;
            mGameSceneLockMask.onSceneLockMaskProcessFinished += OnSceneLockMaskProcessFinished;
        }
        while(isShowMiniStore)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Lock mask result. It removes the store subscriptions and the mask reference and asks for
    /// asset cleanup. It then either leaves for the map or, after a successful purchase, ends the
    /// wait in FristShowTimeEndOpenMiniStore. Any other button id leaves isShowMiniStore set.
    /// </summary>
    protected override void OnSceneLockMaskProcessFinished(GameButtonId pButtonId)
    {
        GameStoreController.SharedController.onStoreProductButtonClickEvent -= OnStoreProductButtonClick;
        GameStoreController.SharedController.onStoreProcressButtonClickEvent -= OnStoreProcressButtonClick;

        mGameSceneLockMask = null;
        mGameMainController.RequestCleanAssets();

        switch (pButtonId)
        {
            case GameButtonId.Common_Map:
                EnterGameScene(GameSceneId.Map);
                break;
            case GameButtonId.Store_Mini_BuySucceed:
                isShowMiniStore = false;
                break;
        }
    }

    /// <summary>
    /// Rating = total / maximum. With mDanceHighScore 300 the maximum is 180 * 3 + 300 = 840; SPA
    /// 120, makeup 100, dress 100 and dance 100 give 420, a rating of 0.5. It must run after the
    /// dance, because mBrideDanceScore comes from AddScore.
    /// </summary>
    void CalculateBrideScore()
    {
        int tMaxTotalScore = mSpaHighScore + mMakeupHighScore + mDressupHighScore + mDanceHighScore;
        mBrideSPAScore = GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA);
        mBrideMakeupScore = GameScoreManager.SharedScore.SceneScore(GameSceneNames.MakeUp);
        mBrideDressScore = GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp);
        mBrideTotalScore = mBrideSPAScore + mBrideMakeupScore + mBrideDressScore + mBrideDanceScore;
        mBrideScoreLevel = (float)mBrideTotalScore / tMaxTotalScore;
    }

    /// <summary>
    /// Hit handler for DanceSceneButton.sendScore. pScore 0 is a miss: it breaks the combo and the
    /// all-combo run, and counts toward the interruption only when pCanClick is true. Scores 1, 2
    /// and 3 count as good, cool and perfect, clear the miss streak and extend the combo. The score
    /// is added to slot 0 either way, so a miss adds nothing.
    /// </summary>
    void AddScore(int pScore, bool pCanClick)
    {
        if (pScore == 0)
        {
            mAllCombo = false;
            if (pCanClick)
            {
                mMissCount++;
            }
            mCombo = 0;
            mComboObj.hideEffect();
        }
        else
        {
            if (pScore == 1)
            {
                mGoodCount++;
            }
            if (pScore == 2)
            {
                mCoolCount++;
            }
            if (pScore == 3)
            {
                mPerfectCount++;
            }

            mMissCount = 0;
            mCombo++;
            // The combo effect object is activated from the second hit in a row, and not during
            // show time. addScoreEffect gets mCombo - 1, so the second hit passes 1.
            if (mCombo > 1 && !mComboObj.gameObject.activeSelf && !mIsShowTimed)
            {
                mComboObj.gameObject.SetActive(true);
            }


            mComboObj.addScoreEffect(mCombo - 1);
        }
        mDancerScores[0] += pScore;
        mBrideDanceScore = mDancerScores[0];
        mCocoScoreLabel.text = mDancerScores[0].ToString();
    }

    #region OverridedMethods

    /// <summary>
    /// Finds the dance UI by object name, so these names must match objects in the loaded UI. It
    /// hides the popups, countdowns, combo, mask and effects until they are needed, and wires the
    /// pause switch, every sprite button and the store event.
    /// </summary>
    protected override void InitUI()
    {
        base.InitUI();

        mFinalScoreMenuObj = GameObject.Find("UI Panel - Popup DanceContinue");
        mFinalScoreMenuObj_01 = GameObject.Find("UI Panel - Popup DanceContinue_01");

        mSelectHardPopupObj = GameObject.Find("UI Panel - Popup DanceHardSelect");
        mSelectHardPopupObj_Tutorial = GameObject.Find("UI Panel - Popup DanceHardSelect_Tutorial");

        mDanceRanking = GameObject.Find("UI - Texture - Score BG");

        mReadGoObj = GameObject.Find("UI - Texture - Read GO");
        mRead321Obj = GameObject.Find("UI - Texture - 321");

        mHomeBtn = GameObject.Find("UI - Sprite Button (map)");

        mDanceMask = GameObject.Find("UI - Texture - Mask");

        mCongratulationEffects = GameObject.Find("CongratulationParticle");
        mFireWorkEffects = GameObject.Find("Puppy_fireworks_001");
        if (mCongratulationEffects != null)
        {
            mCongratulationEffects.SetActive(false);
        }
        if (mFireWorkEffects != null)
        {
            mFireWorkEffects.SetActive(false);
        }
        mDanceMask.SetActive(false);
        mComboObj = GameObject.Find("Sprite - Combo").GetComponent<GameUIScoreEffects>();
        mAllComboObj = GameObject.Find("Sprite - AllCombo");

        // The first switch button found under the UI root is used as the pause switch.
        mPauseDance = mUiRootTrans.GetComponentInChildren<GameUISwitchSpriteIDButton>();

        mPauseDance.onWidgetClicked += OnSwitchSpriteButtonClicked;
        mPauseDance.onWidgetPressed += OnSwitchSpriteButtonPressed;

        GameUISpriteIDButton[] tBtns = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton tBtn in tBtns)
        {
            tBtn.onWidgetClicked += OnSpriteButtonClicked;
            tBtn.onWidgetPressed += OnSpriteButtonPressed;
        }
        mFinalScoreMenuObj.SetActive(false);
        mFinalScoreMenuObj_01.SetActive(false);

        mSelectHardPopupObj.SetActive(false);

        mSelectHardPopupObj_Tutorial.SetActive(false);

        mReadGoObj.SetActive(false);
        mRead321Obj.SetActive(false);

        mComboObj.gameObject.SetActive(false);
        mAllComboObj.SetActive(false);

        mStoreController.onStoreEvent += OnStoreProcessEvent;
    }

    /// <summary>
    /// Drops label references, zeroes the scores, removes the store handler added in InitUI and
    /// clears the inspector prefab references before the base cleanup.
    /// </summary>
    protected override void CleanUI()
    {
        if (mCocoName != null)
        {
            mCocoName = null;
        }
        if (mDance1Name != null)
        {
            mDance1Name = null;
        }
        if (mDance2Name != null)
        {
            mDance2Name = null;
        }

        for (int i = 0; i < mDancerScores.Length; i++)
        {
            mDancerScores[i] = 0;
        }

        mStoreController.onStoreEvent -= OnStoreProcessEvent;
        singleClickBtn = null;
        doubleClickBtn = null;
        danceNamePrefab = null;
        dancerPrefab = null;
        mPopupDanceTutorial = null;
        mPopupDancePause = null;
        CleanUIRootTextures();
        base.CleanUI();
    }

    #endregion

    #region Scene Setting
    /// <summary>
    /// When music is off, also stops environment sources that start playing on their own.
    /// </summary>
    public override void SwitchSceneSound(bool pEnabled)
    {
        base.SwitchSceneSound(pEnabled);
        if (mEnvironmentRootObj != null && !TallenorGlobalDefs.Settings_MusicIsOn)
        {
            AudioSource[] tAudios = mEnvironmentRootObj.GetComponentsInChildren<AudioSource>();
            if (tAudios != null)
            {
                foreach (AudioSource tAudio in tAudios)
                {
                    if (tAudio.playOnAwake)
                    {
                        tAudio.Stop();
                    }
                }
            }
        }
    }
    #endregion

    #region Gesture

    protected override void PlayUpdate()
    {
        base.PlayUpdate();
    }

    protected override void PlayStart()
    {
        PSDKAnimationScene("Dance_Scene_Started");

        base.PlayStart();
    }

    protected override void PlayEnd()
    {
        // Resets the state to None before the base class ends play.
        ChangePlayStatus(PlayStatus.None);

        base.PlayEnd();
    }

    /// <summary>
    /// Back key, handled in this order: base handling, an active store, the mini store, the
    /// screenshot capture, the tutorial (which then starts the dance), the pause popup (which
    /// resumes), and the difficulty popup (which picks normal difficulty). Otherwise it pauses
    /// during the dance or leaves for the map. Every path returns true.
    /// </summary>
    public override bool ProcessBackEvent()
    {
        if (base.ProcessBackEvent())
        {
            return true;
        }

        if (mStoreController.StoreIsProcessing)
        {
            GameStoreController.SharedController.ProcessBackEvent();
            return true;
        }
        if (isShowMiniStore)
        {
            GameStoreController.SharedController.onStoreProductButtonClickEvent -= OnStoreProductButtonClick;
            GameStoreController.SharedController.onStoreProcressButtonClickEvent -= OnStoreProcressButtonClick;
            FindObjectOfType<GameSceneLockMask>().ProcessBackEvent();
            return true;
        }
        if (mIsScreenshotCapturing)
        {
            if (mGameScreenshotCapture != null)
            {
                mGameScreenshotCapture.ProcessBackEvent();
            }
            return true;
        }

        if (mDanceTutorialObj != null)
        {
            HideDanceTutorial();

            ChangePlayStatus(PlayStatus.Dance);
            return true;
        }

        if (mDancePauseObj != null)
        {
            mPaused = false;
            mPauseDance.IsOn = !mPaused;
            mGameMainController.ResumeBgMusic();

            // ShowPausePopup set Time.timeScale to 0, and HidePausePopup does not restore it, so
            // it is set back here.
            Time.timeScale = 1;
            HidePausePopup();

            return true;
        }

        if (mSelectHardPopupObj.activeSelf || mSelectHardPopupObj_Tutorial.activeSelf)
        {
            mDanceMask.SetActive(false);
            mDanceDataFile = "dance_normal.json";

            if (mData.isFristOpenInvitation)
            {
                mSelectHardPopupObj_Tutorial.SetActive(false);

                ShowDanceTutorial();
            }
            else
            {
                mSelectHardPopupObj.SetActive(false);
                ChangePlayStatus(PlayStatus.Dance);
            }

            return true;
        }

        if (mSelectHardPopupObj_Tutorial.activeSelf)
        {
            return true;
        }

        if (mPlayStatus == PlayStatus.Dance)
        {
            ShowPausePopup();
        }
        else
        {
            PSDKAnimationScene("Dance_Click_Home_through_Pause");
            mGameMainController.WillSwitchNextScene(GameSceneId.Map);
            PlayEnd();
        }

        return true;
    }

    /// <summary>
    /// UI touches are allowed only while the scene status is ScenePlay.
    /// </summary>
    protected override bool AllowUITouch
    {
        get
        {
            if (mSceneStatus != SceneStatus.ScenePlay)
            {
                return false;
            }
            return base.AllowUITouch;
        }
    }

    /// <summary>
    /// Handles the dance buttons. Any other id falls through to the base handler.
    /// </summary>
    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        bool result = true;

        switch (pButton.ButtonId)
        {
            case GameButtonId.Dance_Photo:
                break;
            case GameButtonId.Dance_Start:

                break;
            // Retry. If the scene is released, it resets counters and scores and restarts the
            // dance at once; otherwise the same reset waits for a successful reward video.
            // StartDance resets the per-run flags.
            case GameButtonId.Dance_TryAgain:
                if (mData.IsSceneReleasedAllowEnter(SceneId))
                {
                    mFinalScoreMenuObj.SetActive(false);
                    for (int i = 0; i < mDanceNameObjects.Length; i++)
                    {
                        mDanceNameObjects[i].SetActive(true);
                    }
                    mGoodCount = 0;
                    mCoolCount = 0;
                    mPerfectCount = 0;
                    mMissCount = 0;
                    mCombo = 0;
                    for (int i = 0; i < mDancerScores.Length; i++)
                    {
                        mDancerScores[i] = 0;
                    }

                    ChangePlayStatus(PlayStatus.Dance);
                }
                else
                {
                    StartCoroutine(TallenorAdRewardController.SharedController.PlayRewardVideo(delegate(bool pResult)
                        {
                            if (pResult)
                            {
                                mFinalScoreMenuObj.SetActive(false);
                                for (int i = 0; i < mDanceNameObjects.Length; i++)
                                {
                                    mDanceNameObjects[i].SetActive(true);
                                }
                                mGoodCount = 0;
                                mCoolCount = 0;
                                mPerfectCount = 0;
                                mMissCount = 0;
                                mCombo = 0;
                                for (int i = 0; i < mDancerScores.Length; i++)
                                {
                                    mDancerScores[i] = 0;
                                }

                                ChangePlayStatus(PlayStatus.Dance);
                            }
                        }));
                }

                break;
            case GameButtonId.Dance_Pause:

                ShowPausePopup();

                break;
            // Resume from pause: restores the pause switch, music and time scale, and removes the
            // popup.
            case GameButtonId.Dance_Continue:

                Debug.LogWarning("GameButtonId.Dance_Continue");
                mPaused = false;

                mPauseDance.IsOn = !mPaused;
                mGameMainController.ResumeBgMusic();

                Time.timeScale = 1;

                HidePausePopup();

                break;
            // Leaving for the map from pause. Time.timeScale is global in Unity, so it is set back
            // to 1 before PlayEnd.
            case GameButtonId.Dance_Map:
                mPaused = false;
                mPauseDance.IsOn = !mPaused;
                mGameMainController.ResumeBgMusic();
                Time.timeScale = 1;
                HidePausePopup();

                PSDKAnimationScene("Dance_Click_Home_through_Pause");
                mGameMainController.WillSwitchNextScene(GameSceneId.Map);
                PlayEnd();
                break;
            case GameButtonId.Dance_Beginner:
                PSDKAnimationScene("PopUp_Diffculty_Beginner");
                mDanceMask.SetActive(false);
                mDanceDataFile = "dance_normal.json";
                if (mData.isFristOpenInvitation)
                {
                    mSelectHardPopupObj_Tutorial.SetActive(false);

                    ShowDanceTutorial();
                }
                else
                {
                    mSelectHardPopupObj.SetActive(false);
                    ChangePlayStatus(PlayStatus.Dance);
                }
                break;
            // Master skips the tutorial even on the first invitation and loads the hard file.
            case GameButtonId.Dance_Master:
                PSDKAnimationScene("PopUp_Diffculty_Master");
                mDanceMask.SetActive(false);
                if (mData.isFristOpenInvitation)
                {
                    mSelectHardPopupObj_Tutorial.SetActive(false);
                }
                else
                {
                    mSelectHardPopupObj.SetActive(false);
                }
                mDanceDataFile = "dance_hard.json";
                ChangePlayStatus(PlayStatus.Dance);
                break;
            // Closing the tutorial starts the dance with the file that Beginner set.
            case GameButtonId.Dance_Tutorial_Close:
                PSDKAnimationScene("PopUp_Diffculty_Close");
                mDanceMask.SetActive(false);
                HideDanceTutorial();

                ChangePlayStatus(PlayStatus.Dance);
                break;
            default:
                result = false;
                break;
        }

        if (!result)
        {
            result = base.ProcessButtonClick(pButton);
        }
        return result;
    }

    protected override void InitSceneGestureTypes()
    {
        base.InitSceneGestureTypes();

        // Tap, drag and pinch are added to the base gesture set. Drags and pinches are consumed
        // below.
        mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch;
    }

    protected override bool AllowSceneTouch
    {
        get
        {
            if (mIsScreenshotCapturing)
            {
                return false;
            }

            return base.AllowSceneTouch;
        }
    }

    /// <summary>
    /// A tap does something only in ShowScoreFinished, where it restarts the award state. In every
    /// other state the tap is consumed.
    /// </summary>
    protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
    {
        if (base.ProcessSceneTapAfterBase(pTapGesture))
        {
            return true;
        }

        if (mPlayStatus != PlayStatus.ShowScoreFinished)
        {
            return true;
        }

        ChangePlayStatus(PlayStatus.GetAwards);
        return false;
    }

    /// <summary>
    /// Drags are always consumed, whatever the base returns.
    /// </summary>
    protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
    {
        if (base.ProcessSceneDragAfterBase(pDragGesture))
        {
            return true;
        }

        return true;
    }

    /// <summary>
    /// Pinches are always consumed, whatever the base returns.
    /// </summary>
    protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
    {
        if (base.ProcessScenePinchAfterBase(pPinchGesture))
        {
            return true;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// End of the result flow for both ratings: clears the capture, requests asset cleanup, lifts
    /// the touch block and enters the map.
    /// </summary>
    void OnScreenshotProcessFinished()
    {
        mGameScreenshotCapture = null;
        mGameMainController.RequestCleanAssets();

        mIsScreenshotCapturing = false;

        EnterGameScene(GameSceneId.Map);
    }

    /// <summary>
    /// Stops either the explosion set or the heart set of particles.
    /// </summary>
    private void OnParticleFinished(bool pIsExplosion)
    {
        if (pIsExplosion)
        {
            foreach (ParticleSystem tParticle in mExplosionParticles)
            {
                tParticle.Stop();
            }
        }
        else
        {
            foreach (ParticleSystem tParticle in mHeartParticles)
            {
                tParticle.Stop();
            }
        }
    }

    /// <summary>
    /// Stops the chosen particles, fades to white, then schedules the map scene and ends play.
    /// </summary>
    IEnumerator OnSceneFinish(bool pIsExplosion)
    {
        OnParticleFinished(pIsExplosion);
        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.5f));
        mGameMainController.WillSwitchNextScene(GameSceneId.Map);
        PlayEnd();
    }

    /// <summary>
    /// Plays a clip from Resources on the main character's AudioSource. It does nothing when music
    /// is off, the source is missing or the clip cannot be loaded.
    /// </summary>
    void PlayAnimFlowAudio(string pAudioResName, bool pIsLooped = false)
    {
        if (!TallenorGlobalDefs.Settings_MusicIsOn)
        {
            return;
        }

        AudioSource tAudioSource = mCharacterTrans.GetComponent<AudioSource>();
        if (tAudioSource == null)
        {
            return;
        }

        AudioClip tClip = Resources.Load(pAudioResName, typeof(AudioClip)) as AudioClip;
        if (tClip == null)
        {
            return;
        }

        tAudioSource.clip = tClip;
        tAudioSource.loop = pIsLooped;
        tAudioSource.Play();
    }

    /// <summary>
    /// Stops and unloads the clip set by PlayAnimFlowAudio. Resources.UnloadAsset runs before the
    /// clip reference is cleared.
    /// </summary>
    void StopAnimFlowAudio()
    {
        if (mCharacterTrans == null)
        {
            return;
        }

        AudioSource tAudioSource = mCharacterTrans.GetComponent<AudioSource>();
        if (tAudioSource == null)
        {
            return;
        }

        if (tAudioSource.clip == null)
        {
            return;
        }
        tAudioSource.Stop();
        tAudioSource.loop = false;

        Resources.UnloadAsset(tAudioSource.clip);
        tAudioSource.clip = null;
    }

    /// <summary>
    /// Unity calls this with paused false when the app resumes, so returning to the app during the
    /// dance shows the pause popup.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (mPlayStatus == PlayStatus.Dance && !paused)
        {
            ShowPausePopup();
        }
    }

    /// <summary>
    /// mPaused guards it, so a second call does nothing. It builds the popup, wires its buttons,
    /// dims the screen and sets Time.timeScale to 0. The popup's tween uses ignoretimescale, so it
    /// still animates while time is stopped.
    /// </summary>
    private void ShowPausePopup()
    {
        if (mPaused)
        {
            return;
        }
        mPaused = true;

        // The switch's IsOn is the opposite of mPaused.
        mPauseDance.IsOn = !mPaused;
        mGameMainController.PauseBgMusic();
        mDancePauseObj = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject, mPopupDancePause);
        mDancePauseObj.transform.localPosition = new Vector3(0f, 0f, -1f);
        iTween.ScaleFrom(mDancePauseObj, iTween.Hash(
                                            "scale", Vector3.one * 0.01f,
                                            "time", 1.0f,
                                            "easetype", iTween.EaseType.easeOutBounce,
                                            "ignoretimescale", true));

        GameUISpriteIDButton[] tSpriteButtons = mDancePauseObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton tSpriteButton in tSpriteButtons)
        {
            tSpriteButton.onWidgetClicked += OnSpriteButtonClicked;
            tSpriteButton.onWidgetPressed += OnSpriteButtonPressed;
        }

        if (mGameMainController != null)
        {
            mGameMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0.5f), 0.3f);
            mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = true;
        }

        Time.timeScale = 0;
    }

    /// <summary>
    /// Removes the popup after unhooking its buttons and clearing its textures, so
    /// UnloadUnusedAssets can free them. Time.timeScale is left for the caller to restore.
    /// </summary>
    private void HidePausePopup()
    {
        if (mDancePauseObj != null)
        {
            GameUISpriteIDButton[] tSpriteButtons = mDancePauseObj.GetComponentsInChildren<GameUISpriteIDButton>();
            foreach (GameUISpriteIDButton tSpriteButton in tSpriteButtons)
            {
                tSpriteButton.onWidgetClicked -= OnSpriteButtonClicked;
                tSpriteButton.onWidgetPressed -= OnSpriteButtonPressed;
            }
            UITexture[] tMainTextures = mDancePauseObj.GetComponentsInChildren<UITexture>();
            foreach (UITexture tTexture in tMainTextures)
            {
                tTexture.mainTexture = null;
            }
            Resources.UnloadUnusedAssets();
            Destroy(mDancePauseObj);
            mDancePauseObj = null;
        }

        if (mGameMainController != null)
        {
            mGameMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0f), 0f);
            mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// After a purchase or restore, a scene that was locked and no longer needs the lock unlocks
    /// and restarts the entrance.
    /// </summary>
    private void OnStoreProcessEvent(GameStoreController.EventState pState)
    {
        if (pState == GameStoreController.EventState.BuySuccessful || pState == GameStoreController.EventState.Restored)
        {
            if (mSceneIsLocking && !ShouldLockScene)
            {
                mSceneIsLocking = false;
                ChangePlayStatus(PlayStatus.ShowStart);
            }
        }
    }

    /// <summary>
    /// Returns the first dressed renderer whose style category equals categoryName, ignoring case.
    /// It returns null for an empty name or when nothing matches. The search follows the
    /// dictionary's enumeration order.
    /// </summary>
    SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
    {
        if (string.IsNullOrEmpty(categoryName))
        {
            return null;
        }

        foreach (KeyValuePair<string, SkinnedMeshRenderer> pair in mDressController.mDressedSytleItemLinkedRenderers)
        {
            SkinnedMeshRenderer renderer = pair.Value;
            if (renderer != null)
            {
                TallenorDressStyleCategoryItemData itemData = mDressController.GetDressStyleCategoryItemData(renderer.gameObject);
                if (itemData != null && itemData.StyleItemInfo.category.Equals(categoryName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return renderer;
                }
            }
        }
        return null;
    }

    #endregion

    /// <summary>
    /// States of the dance flow. The normal order is Init, ShowStart, SelectDanceHard, Dance,
    /// GetAwards, ShowScore, ShowScoreFinished.
    /// </summary>
    private enum PlayStatus
    {
        None,
        Init,
        ShowStart,
        ShowScore,
        ShowScoreFinished,
        SelectDanceHard,
        Dance,
        ShowFinishedScore,
        GetAwards,
        DanceFinished
    }
}
