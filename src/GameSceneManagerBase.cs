using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallenorCommon.GlobalCommon;
using TallenorCommon.SceneManagement;

/// <summary>
/// Runs a scene: Init (level load), then InitSceneElementTypes, InitUI, InitContent, PlayStart,
/// PlayUpdate every frame; PlayEnd cleans content, UI and the scene and hands over to the next scene.
/// </summary>
public class GameSceneManagerBase : MonoBehaviour
{
    public string sceneLockMaskObjectPrefabName = "common_scene_lock_mask";

    protected ITallenorSceneManagerController mMainController;
    protected GameMainController mGameMainController;
    protected Transform mCharacterTrans;
    protected Transform mCharacterRootTrans;
    protected Transform mUiRootTrans;
    protected Camera mMainCamera;
    protected GameStoreController mStoreController;
    protected SceneElementType mOwnedSceneElementTypes;
    protected TallenorGestureType mValidGestureTypes;
    protected SceneStatus mSceneStatus;
    protected bool mSceneIsLocking;

    private List<GameObject> mDynamicChildObjects = new List<GameObject>();

    public GameSceneId SceneId { get; set; }

    public virtual ITallenorSceneManagerController MainController
    {
        set
        {
            mMainController = value;
            mGameMainController = value as GameMainController;
            mCharacterTrans = value.SceneCharacterTrans;
            mCharacterRootTrans = mCharacterTrans != null ? mCharacterTrans.parent : null;
        }
    }

    void Start()
    {
        StartCoroutine(RunScene());
    }

    IEnumerator RunScene()
    {
        Init();
        mSceneIsLocking = ShouldLockScene;

        // The level is in place on the next frame.
        yield return null;

        InitSceneElementTypes();
        InitSceneGestureTypes();
        if ((mOwnedSceneElementTypes & SceneElementType.UI) != 0)
        {
            InitUI();
        }
        if ((mOwnedSceneElementTypes & SceneElementType.Content) != 0)
        {
            InitContent();
        }
        PlayStart();
    }

    void Update()
    {
        if (mSceneStatus == SceneStatus.ScenePlay)
        {
            PlayUpdate();
        }
    }

    #region Lifecycle
    protected virtual void Init()
    {
        mStoreController = GameStoreController.SharedController;
    }

    protected virtual void Clean()
    {
        foreach (GameObject tObject in mDynamicChildObjects)
        {
            if (tObject != null)
            {
                Destroy(tObject);
            }
        }
        mDynamicChildObjects.Clear();
    }

    protected virtual void InitSceneElementTypes()
    {
        mOwnedSceneElementTypes = SceneElementType.None;
    }

    protected virtual void InitSceneGestureTypes()
    {
        mValidGestureTypes = TallenorGestureType.None;
    }

    protected virtual void InitUI()
    {
        GameObject tUiRoot = GameObject.FindWithTag("UI_Root");
        mUiRootTrans = tUiRoot != null ? tUiRoot.transform : null;
    }

    protected virtual void CleanUI()
    {
        mUiRootTrans = null;
    }

    protected virtual void InitContent()
    {
        mMainCamera = Camera.main;
    }

    protected virtual void CleanContent()
    {
        mMainCamera = null;
    }

    /// <summary>
    /// A locked scene shows the lock mask (its store) over the scene.
    /// </summary>
    protected virtual void PlayStart()
    {
        if (mSceneIsLocking)
        {
            GameObject tMaskObject = Instantiate(Resources.Load(sceneLockMaskObjectPrefabName)) as GameObject;
            if (tMaskObject != null)
            {
                tMaskObject.GetComponent<GameSceneLockMask>().onSceneLockMaskProcessFinished += OnSceneLockMaskProcessFinished;
            }
        }
        mSceneStatus = SceneStatus.ScenePlay;
    }

    /// <summary>
    /// The back key, unless a screen popup handles it.
    /// </summary>
    protected virtual void PlayUpdate()
    {
        if (!mGameMainController.ScreenPopupIsShowing && GamePluginManager.ShareManager.BackKeyIsTouched)
        {
            ProcessBackEvent();
        }
    }

    protected virtual void PlayEnd()
    {
        if (mSceneStatus == SceneStatus.SceneEnd)
        {
            return;
        }
        mSceneStatus = SceneStatus.SceneEnd;
        StopAllCoroutines();
        if ((mOwnedSceneElementTypes & SceneElementType.Content) != 0)
        {
            CleanContent();
        }
        if ((mOwnedSceneElementTypes & SceneElementType.UI) != 0)
        {
            CleanUI();
        }
        Clean();
        mGameMainController.SceneExited(this);
    }

    /// <summary>
    /// Nothing waits on this: a scene exits at once.
    /// </summary>
    protected virtual bool IsSceneReadyForExit
    {
        get { return true; }
    }

    /// <summary>
    /// Leaves this scene for another one.
    /// </summary>
    public void EnterGameScene(GameSceneId pSceneId)
    {
        mGameMainController.WillSwitchNextScene(pSceneId);
        PlayEnd();
    }

    /// <summary>
    /// The scene is entered on a purchase, or else on an invitation credit.
    /// </summary>
    protected virtual bool ShouldLockScene
    {
        get
        {
            GameData tData = GameData.SharedData;
            return !tData.IsSceneReleasedAllowEnter(SceneId) && !tData.InvitationTimesLimitationIsReleased
                && tData.InvitationRemainingTimes <= 0;
        }
    }

    /// <summary>
    /// Leaving the lock mask for the map leaves the scene.
    /// </summary>
    protected virtual void OnSceneLockMaskProcessFinished(GameButtonId pButtonId)
    {
        if (pButtonId == GameButtonId.Common_Map)
        {
            EnterGameScene(GameSceneId.Map);
        }
    }
    #endregion

    #region Input
    /// <summary>
    /// Returns true when the back event is used up: always while the scene is not playing.
    /// </summary>
    public virtual bool ProcessBackEvent()
    {
        return mSceneStatus != SceneStatus.ScenePlay;
    }

    protected virtual bool AllowUITouch
    {
        get { return mGameMainController == null || !mGameMainController.ScreenPopupIsShowing; }
    }

    protected virtual bool AllowSceneTouch
    {
        get { return mSceneStatus == SceneStatus.ScenePlay && AllowUITouch; }
    }

    /// <summary>
    /// Returns true when the click is used up.
    /// </summary>
    protected virtual bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        return false;
    }

    protected void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
    {
        if (AllowUITouch)
        {
            ProcessButtonClick(pButton as IGameUIButtonIdentifier);
        }
    }

    protected void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
    {
        pButton.Pressed = pIsDown && AllowUITouch;
    }

    protected void OnSwitchSpriteButtonClicked(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton)
    {
        if (AllowUITouch)
        {
            ProcessButtonClick(pButton as IGameUIButtonIdentifier);
        }
    }

    protected void OnSwitchSpriteButtonPressed(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton, bool pIsDown)
    {
        pButton.Pressed = pIsDown && AllowUITouch;
    }

    // FingerGestures' messages, passed on when the scene takes that gesture.
    void OnTap(TapGesture pGesture)
    {
        if (AllowSceneTouch && (mValidGestureTypes & TallenorGestureType.Tap) != 0)
        {
            ProcessSceneTapAfterBase(pGesture);
        }
    }

    void OnDrag(DragGesture pGesture)
    {
        if (AllowSceneTouch && (mValidGestureTypes & TallenorGestureType.Drag) != 0)
        {
            ProcessSceneDragAfterBase(pGesture);
        }
    }

    void OnPinch(PinchGesture pGesture)
    {
        if (AllowSceneTouch && (mValidGestureTypes & TallenorGestureType.Pinch) != 0)
        {
            ProcessScenePinchAfterBase(pGesture);
        }
    }

    /// <summary>
    /// Returns true when the gesture is used up before the scene sees it.
    /// </summary>
    protected virtual bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
    {
        return false;
    }

    protected virtual bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
    {
        return false;
    }

    protected virtual bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
    {
        return false;
    }
    #endregion

    #region Helpers
    public virtual void SwitchSceneSound(bool pEnabled)
    {
        TallenorGlobalDefs.Settings_MusicIsOn = pEnabled;
        if (pEnabled)
        {
            mGameMainController.ResumeBgMusic();
        }
        else
        {
            mGameMainController.PauseBgMusic();
        }
    }

    /// <summary>
    /// Analytics event of the scene's flow.
    /// </summary>
    protected void PSDKAnimationScene(string pEventName)
    {
        Dictionary<string, string> tData = new Dictionary<string, string>();
        tData.Add("Scene_Event", pEventName);
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Animation_Scene", tData);
    }

    /// <summary>
    /// Adds a prefab copy under the parent; the scene removes it on Clean.
    /// </summary>
    protected T AddDynamicChildObject<T>(GameObject pParent, GameObject pPrefab) where T : Component
    {
        GameObject tObject = TallenorGlobalDefs.AddChild(pParent, pPrefab);
        mDynamicChildObjects.Add(tObject);
        return tObject.GetComponent<T>();
    }

    protected void SetSkinnedMeshRendererMainTextureColor(Transform pRoot, string pNamePart, Color pColor)
    {
        foreach (SkinnedMeshRenderer tRenderer in pRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            if (tRenderer.name.Contains(pNamePart))
            {
                tRenderer.material.color = pColor;
            }
        }
    }

    protected void CleanUIRootTextures()
    {
        foreach (UITexture tTexture in mUiRootTrans.GetComponentsInChildren<UITexture>(true))
        {
            tTexture.mainTexture = null;
        }
    }
    #endregion
}
