using UnityEngine;
using System.Collections;
using TallenorCommon.GlobalCommon;
using TallenorCommon.DressOrganization;
using TallenorCommon.SceneManagement;

/// <summary>
/// The game's start: creates the shared data and controllers, the screen roots and the character,
/// and switches scenes. A scene with a manager prefab ("SceneManager_" + scene name) is run by it;
/// another scene is just its level.
/// </summary>
public class GameMainController : MonoBehaviour, ITallenorSceneManagerController
{
    static GameMainController mSharedController = null;

    public static GameMainController SharedController
    {
        get { return mSharedController; }
    }

    private GameData mData;
    private GameSceneManagerBase mCurSceneManager;
    private GameSceneId mNextSceneId;
    private AudioSource mMusicSource;
    private int mSwitchId;

    public string invitationPopupPrefabName = "common_invitation_popup";

    void Awake()
    {
        if (mSharedController != null)
        {
            Destroy(gameObject);
            return;
        }
        mSharedController = this;
        DontDestroyOnLoad(gameObject);

        GameData.InitSharedData();
        mData = GameData.SharedData;

        gameObject.AddComponent<GameStoreController>();
        gameObject.AddComponent<GameFaceController>();
        gameObject.AddComponent<GameMakeupController>();
        mMusicSource = gameObject.AddComponent<AudioSource>();

        // Screen: the UI root with its camera, the popup root and the mask over the screen.
        GameObject tUiRoot = TallenorGlobalDefs.AddChild(gameObject, "UI Root (Screen)", null);
        tUiRoot.AddComponent<UIRoot>();
        tUiRoot.AddComponent<Camera>().orthographic = true;
        SceneUIRootTrans = tUiRoot.transform;
        ScreenRootTrans = TallenorGlobalDefs.AddChild(tUiRoot, "Screen Root", null).transform;
        GameObject tMask = TallenorGlobalDefs.AddChild(tUiRoot, "Screen Mask", null);
        tMask.AddComponent<UITexture>().color = Color.clear;
        tMask.AddComponent<BoxCollider>().enabled = false;
        MainScreenMask = tMask.AddComponent<GameScreenMask>();

        // The character: its art is the dress items put on the rig.
        GameObject tCharacterRoot = TallenorGlobalDefs.AddChild(gameObject, "Character Root", null);
        tCharacterRoot.AddComponent<WindowAutoYaw>();
        GameObject tCharacter = TallenorGlobalDefs.AddChild(tCharacterRoot, "Character", null);
        tCharacter.AddComponent<Animation>();
        tCharacter.AddComponent<AudioSource>();
        tCharacter.AddComponent<TallenorRoleIdleAnimationPlayer>();
        TallenorGlobalDefs.AddChild(tCharacter, mData.CharacterRootBoneName, null);
        SceneCharacterTrans = tCharacter.transform;

        gameObject.AddComponent<TallenorDressController>().SetDressCharacter(SceneCharacterTrans, mData.CharacterRootBoneName);
        GamePluginManager.ShareManager.Init();
    }

    void Start()
    {
        EnterGameScene(GameSceneId.Cover);
    }

    void Update()
    {
        // A screen popup takes the back key before the scene.
        if (ScreenPopupIsShowing && GamePluginManager.ShareManager.BackKeyIsTouched)
        {
            foreach (GameInvitationPresent tInvitation in FindObjectsOfType<GameInvitationPresent>())
            {
                if (tInvitation.PopupIsShowing)
                {
                    tInvitation.ProcessBackEvent();
                }
            }
        }
    }

    /// <summary>
    /// The record is kept when the game goes to the background.
    /// </summary>
    void OnApplicationPause(bool pPaused)
    {
        if (pPaused)
        {
            mData.SaveRecord();
        }
    }

    #region Scenes
    public GameSceneId CurSceneId { get; private set; }

    public bool SceneSwitchTransitionFinished { get; private set; }

    /// <summary>
    /// Ends the running scene first; the next one starts when it has cleaned up.
    /// </summary>
    public void EnterGameScene(GameSceneId pSceneId)
    {
        if (mCurSceneManager != null)
        {
            mCurSceneManager.EnterGameScene(pSceneId);
            return;
        }
        StartCoroutine(SwitchScene(pSceneId));
    }

    public void WillSwitchNextScene(GameSceneId pSceneId)
    {
        mNextSceneId = pSceneId;
    }

    public void SceneExited(GameSceneManagerBase pSceneManager)
    {
        Destroy(pSceneManager.gameObject);
        mCurSceneManager = null;
        StartCoroutine(SwitchScene(mNextSceneId));
    }

    IEnumerator SwitchScene(GameSceneId pSceneId)
    {
        int tSwitchId = ++mSwitchId;
        SceneSwitchTransitionFinished = false;
        CurSceneId = pSceneId;
        MainScreenMask.SetColor(Color.white);

        string tSceneName = mData.mSceneName[pSceneId];
        GameObject tPrefab = Resources.Load("SceneManager_" + tSceneName) as GameObject;
        if (tPrefab != null)
        {
            // Kept under this object, so the scene's own level load does not drop it.
            mCurSceneManager = TallenorGlobalDefs.AddChild(gameObject, tPrefab).GetComponent<GameSceneManagerBase>();
            mCurSceneManager.SceneId = pSceneId;
            mCurSceneManager.MainController = this;
        }
        else
        {
            Application.LoadLevel(tSceneName);
        }

        yield return StartCoroutine(MainScreenMask.FadeMask(Color.clear, 0.5f));
        // A switch that a later one overtook leaves the flag to it.
        if (tSwitchId == mSwitchId)
        {
            SceneSwitchTransitionFinished = true;
            if (pSceneId == GameSceneId.Map && mData.DailyPresentIsDue)
            {
                PresentDailyInvitation();
            }
        }
    }

    /// <summary>
    /// The daily present: an invitation credit, once a day; the activity picked in the popup is entered.
    /// </summary>
    void PresentDailyInvitation()
    {
        mData.SetNextDailyPresentStartTime();
        GameInvitationPresent tPresent = TallenorGlobalDefs.AddChild(gameObject, "Invitation Present", null).AddComponent<GameInvitationPresent>();
        tPresent.popupObjectPrefab = Resources.Load(invitationPopupPrefabName) as GameObject;
        tPresent.StartCoroutine(tPresent.PresentInvitation(1, Vector3.zero, OnDailyInvitationClosed, PopupMessageTypes.Invitation));
    }

    void OnDailyInvitationClosed(GameButtonId pButtonId)
    {
        switch (pButtonId)
        {
            case GameButtonId.Invitation_Stage:
                EnterGameScene(GameSceneId.Dance);
                break;
            case GameButtonId.Invitation_Dressup:
                EnterGameScene(GameSceneId.DressUp);
                break;
            case GameButtonId.Invitation_Makeup:
                EnterGameScene(GameSceneId.MakeUp);
                break;
            case GameButtonId.Invitation_SPA:
                EnterGameScene(GameSceneId.Spa);
                break;
            case GameButtonId.Invitation_Photo:
                EnterGameScene(GameSceneId.Photo);
                break;
            case GameButtonId.Invitation_Home:
                EnterGameScene(GameSceneId.Home);
                break;
        }
    }

    public bool CopyDressStartPrepared { get; set; }

    public void RequestCleanAssets()
    {
        TallenorGlobalDefs.CleanUnusedAssets();
    }
    #endregion

    #region Screen
    public Transform SceneCharacterTrans { get; private set; }
    public Transform SceneUIRootTrans { get; private set; }
    public Transform ScreenRootTrans { get; private set; }
    public GameScreenMask MainScreenMask { get; private set; }
    public bool ScreenPopupIsShowing { get; set; }

    public string ScreenshotPath
    {
        get { return Application.persistentDataPath + "/screenshot.png"; }
    }

    /// <summary>
    /// Fades the mask to the colour without waiting for it.
    /// </summary>
    public void ScreenFadeMask(Color pColor, float pDuration)
    {
        StartCoroutine(MainScreenMask.FadeMask(pColor, pDuration));
    }

    /// <summary>
    /// Labels named "Label - Price - " + bundle id show that product's price.
    /// </summary>
    public void UpdateStoreProductItemPriceLabels()
    {
        foreach (UILabel tLabel in FindObjectsOfType<UILabel>())
        {
            foreach (TallenorStoreProductItemData tProduct in mData.StoreProductDatas)
            {
                if (tLabel.name == "Label - Price - " + tProduct.BundleId)
                {
                    tLabel.text = tProduct.CurrencySymbol + tProduct.Price;
                }
            }
        }
    }
    #endregion

    #region Music
    public bool MusicIsOn
    {
        get { return TallenorGlobalDefs.Settings_MusicIsOn; }
    }

    public void PlayBgMusic(string pResourceName, bool pIsLooped)
    {
        mMusicSource.Stop();
        mMusicSource.clip = Resources.Load(pResourceName, typeof(AudioClip)) as AudioClip;
        mMusicSource.loop = pIsLooped;
        if (MusicIsOn && mMusicSource.clip != null)
        {
            mMusicSource.Play();
        }
    }

    public void PauseBgMusic()
    {
        mMusicSource.Pause();
    }

    public void ResumeBgMusic()
    {
        if (MusicIsOn && mMusicSource.clip != null)
        {
            mMusicSource.UnPause();
        }
    }
    #endregion
}

/// <summary>
/// The mask over the whole screen: a colour that fades, and a collider that swallows touches.
/// </summary>
public class GameScreenMask : MonoBehaviour
{
    private int mFadeId;

    public bool ColliderEnabled
    {
        get { return GetComponent<BoxCollider>().enabled; }
        set { GetComponent<BoxCollider>().enabled = value; }
    }

    public void SetColor(Color pColor)
    {
        mFadeId++;
        GetComponent<UITexture>().color = pColor;
    }

    /// <summary>
    /// Fades on unscaled time, so it also runs while the game is paused; a later fade takes over.
    /// </summary>
    public IEnumerator FadeMask(Color pColor, float pDuration)
    {
        int tFadeId = ++mFadeId;
        UITexture tTexture = GetComponent<UITexture>();
        Color tStartColor = tTexture.color;
        float tElapsed = 0f;
        while (tElapsed < pDuration)
        {
            yield return new WaitForEndOfFrame();
            if (tFadeId != mFadeId)
            {
                yield break;
            }
            tElapsed += Time.unscaledDeltaTime;
            tTexture.color = Color.Lerp(tStartColor, pColor, tElapsed / pDuration);
        }
        tTexture.color = pColor;
    }
}
