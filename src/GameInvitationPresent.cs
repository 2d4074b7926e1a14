/*
 * Shows a one-shot invitation popup, waits for it to be dismissed, credits invitation uses to the
 * shared game data and reports which button closed it. The PresentInvitation coroutine owns the
 * whole flow. It spawns the popup, wires every ID button on it to this component, then polls until
 * the popup's transition player reports it hidden. Button clicks and ProcessBackEvent record a
 * button id and start ClosePopupByTipPosion. mPopupPanel is non-null only while a popup exists,
 * and both coroutines check it.
 */
using UnityEngine;
using System;
using System.Collections;
using TallenorCommon.GlobalCommon;


[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Game/Common/Invitation Present")]
public class GameInvitationPresent : MonoBehaviour
{
    public GameObject popupObjectPrefab;
    TallenorUITransitionPlayer mPopupPanel;
    public AudioClip popupSound;
    bool mPopupIsShowing = false;

    public GameObject tipObjectPrefab;
    public AudioClip tipSound;

    Vector3 mTipPos;

    public enum FinishedState
    {
        None = 0,
        Closed,
        // 進入換裝遊戲
        EnterScene,
    }

    FinishedState mFinishedState = FinishedState.None;
    GameButtonId mClickGameButtonId;
    /// <summary>
    /// A pPresentTimes above zero shows the popup. Zero or below skips straight to crediting the
    /// count, calling back and destroying this object. The callback gets the last recorded button
    /// id, or GameButtonId.None for close or back.
    /// </summary>
    public IEnumerator PresentInvitation(int pPresentTimes, Vector3 pTipPos, Action<GameButtonId> pOnPresentPopupClosed, PopupMessageTypes pMessageType = PopupMessageTypes.None)
    {
        mMainController = GameMainController.SharedController;
        mData = GameData.SharedData;

        Transform screenRootTtrans = mMainController.ScreenRootTrans;

        // pTipPos is taken as an offset from the hierarchy root's world position and converted
        // into the screen root's local space; the close slide moves the panel toward this point.
        mTipPos = screenRootTtrans.InverseTransformPoint(pTipPos + screenRootTtrans.root.position);

        mPopupPanel = null;
        mFinishedState = FinishedState.None;

        yield return new WaitForEndOfFrame();

        if (pPresentTimes > 0)
        {
            // ScreenPopupIsShowing acts as a one-popup-at-a-time lock held on the main controller:
            // wait for any other popup to release it, take it here, and release it after this
            // popup is destroyed.
            while (mMainController.ScreenPopupIsShowing)
            {
                yield return new WaitForEndOfFrame();
            }
            mMainController.ScreenPopupIsShowing = true;

            GameObject popupObj = TallenorGlobalDefs.AddChild(screenRootTtrans.gameObject, popupObjectPrefab);

            mPopupPanel = popupObj.GetComponent<TallenorUITransitionPlayer>();

            // Giving the tip the panel's depth keeps the close lerp moving only in x and y.
            mTipPos.z = mPopupPanel.transform.localPosition.z;

            foreach (GameUISpriteIDButton b in mPopupPanel.GetComponentsInChildren<GameUISpriteIDButton>())
            {
                b.onWidgetClicked += OnSpriteButtonClicked;
                b.onWidgetPressed += OnSpriteButtonPressed;

                if (b.buttonId == GameButtonId.Invitation_Close)
                {
                    mCloseButton = b;
                }
            }

            popupObj.GetComponentInChildren<GameUiInvitationAutoController>().PopupMessageType = pMessageType;

            // Enables the mask's collider and dims the screen to 50% black over 0.3 seconds; both
            // are undone right after the wait below.
            mMainController.MainScreenMask.ColliderEnabled = true;
            mMainController.ScreenFadeMask(new Color(0, 0, 0, 0.5f), 0.3f);

            mPopupPanel.Appear();

            if (mMainController.MusicIsOn)
            {
                GetComponent<AudioSource>().PlayOneShot(popupSound);
            }

            // In the shown code the panel only hides after ClosePopupByTipPosion calls Disappear,
            // so this loop waits for a button or back event.
            while (!mPopupPanel.IsHided)
            {
                yield return new WaitForEndOfFrame();
            }

            mMainController.MainScreenMask.ColliderEnabled = false;
            mMainController.ScreenFadeMask(Color.clear, 0.3f);

            // Cleared before Destroy so PopupIsShowing turns false and a still-running close
            // coroutine exits at its null check.
            mPopupPanel = null;

            Destroy(popupObj);
            mMainController.ScreenPopupIsShowing = false;
        }

        // Runs whether or not a popup was shown, so counts of zero or below are passed on too.
        mData.InvitationAddRemainingTimes(pPresentTimes);

        if (pOnPresentPopupClosed != null)
        {
            pOnPresentPopupClosed(mClickGameButtonId);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Closes only once a popup exists and has finished appearing, so clicks during the appear
    /// transition do nothing.
    /// </summary>
    void OnPopupOutsideClicked()
    {
        if (mPopupPanel == null)
        {
            return;
        }

        if (!mPopupPanel.IsShowed)
        {
            return;
        }

        StartCoroutine(ClosePopupByTipPosion());
    }

    void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
    {
        GameUISpriteIDButton b = pButton as GameUISpriteIDButton;

        Debug.LogWarning(b.buttonId);
        // Each invitation button records its own id for the callback, and the close button records
        // None. Other ids neither record nor close.
        switch (b.buttonId)
        {
            case GameButtonId.Invitation_Close:
                mClickGameButtonId = GameButtonId.None;
                OnPopupOutsideClicked();
                break;

            case GameButtonId.Invitation_Makeup:
                mClickGameButtonId = GameButtonId.Invitation_Makeup;
                OnPopupOutsideClicked();
                break;

            case GameButtonId.Invitation_Dressup:
                mClickGameButtonId = GameButtonId.Invitation_Dressup;
                OnPopupOutsideClicked();
                break;

            case GameButtonId.Invitation_Photo:
                mClickGameButtonId = GameButtonId.Invitation_Photo;
                OnPopupOutsideClicked();
                break;

            case GameButtonId.Invitation_SPA:
                mClickGameButtonId = GameButtonId.Invitation_SPA;
                OnPopupOutsideClicked();
                break;

            case GameButtonId.Invitation_Stage:
                mClickGameButtonId = GameButtonId.Invitation_Stage;
                OnPopupOutsideClicked();
                break;

            case GameButtonId.Invitation_Home:
                mClickGameButtonId = GameButtonId.Invitation_Home;
                OnPopupOutsideClicked();
                break;

            default:
                break;
        }
    }
    void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
    {
        pButton.Pressed = pIsDown;
    }

    /// <summary>
    /// True while this invitation's popup is on screen.
    /// </summary>
    public bool PopupIsShowing
    {
        get { return mPopupPanel != null; }
    }

    /// <summary>
    /// A back event counts as a click on the close button found when the popup was built.
    /// </summary>
    public void ProcessBackEvent()
    {
        OnSpriteButtonClicked(mCloseButton);
    }

    /// <summary>
    /// Plays the disappear transition. If the panel has that clip, it also slides the panel toward
    /// mTipPos while the transition runs; without the clip the panel disappears in place.
    /// </summary>
    IEnumerator ClosePopupByTipPosion()
    {
        if (mPopupPanel == null)
        {
            yield break;
        }

        mPopupPanel.Disappear();

        AnimationClip clip = mPopupPanel.GetComponent<Animation>().GetClip(mPopupPanel.disappearAnimationClip);
        if (clip == null)
        {
            yield break;
        }

        Transform panelTrans = mPopupPanel.transform;

        Vector3 startPos = panelTrans.localPosition;
        while (!mPopupPanel.IsHided)
        {
            yield return new WaitForEndOfFrame();

            // PresentInvitation nulls mPopupPanel as soon as it sees the panel hidden, which can
            // happen between frames of this loop.
            if (mPopupPanel == null)
            {
                yield break;
            }

            // Lerp's t is the x scale clamped to 0..1: at scale 1 the panel stays at startPos, at
            // 0.25 it sits a quarter of the way from mTipPos to startPos, and at 0 it reaches
            // mTipPos.
            panelTrans.localPosition = Vector3.Lerp(mTipPos, startPos, panelTrans.localScale.x);
        }
        yield return null;
    }

    GameMainController mMainController;
    GameData mData;
    GameUISpriteIDButton mCloseButton;
}
