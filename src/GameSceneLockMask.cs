/*
 * Shows a store over a locked scene and ends only once. Start hooks the shared store's events and
 * every child sprite button. A Buy click starts a party-pack purchase, whose success comes back
 * through OnStoreEvent, and a Map click closes the store. Both ends go through Finish, which
 * reports the outcome and destroys the object, and OnDestroy unhooks the store.
 */
using UnityEngine;
using System;
using TallenorCommon.GlobalCommon;

/// <summary>
/// The mini store over a locked scene: Buy purchases the party pack, Map or back leaves.
/// It reports how it ended once and destroys itself.
/// </summary>
public class GameSceneLockMask : MonoBehaviour
{
    public GameSceneId OwenerSceneId;
    public GameSceneLockMaskType mSelfLockMaskType;

    public event Action<GameButtonId> onSceneLockMaskProcessFinished;

    /// <summary>
    /// Set by Finish so the outcome is reported once; afterwards clicks and back events are
    /// ignored.
    /// </summary>
    bool mFinished = false;
    GameStoreController mStoreController;

    void Start()
    {
        mStoreController = GameStoreController.SharedController;
        mStoreController.onStoreEvent += OnStoreEvent;

        foreach (GameUISpriteIDButton tButton in GetComponentsInChildren<GameUISpriteIDButton>())
        {
            tButton.onWidgetClicked += OnSpriteButtonClicked;
            tButton.onWidgetPressed += OnSpriteButtonPressed;
        }
    }

    void OnDestroy()
    {
        if (mStoreController != null)
        {
            // Unhooked so a purchase result raised after Destroy no longer reaches this mask.
            mStoreController.onStoreEvent -= OnStoreEvent;
        }
    }

    void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
    {
        // While a purchase runs, a Map click is dropped too, so the mask can't close mid-purchase
        // through its buttons.
        if (mFinished || mStoreController.StoreIsProcessing)
        {
            return;
        }
        GameUISpriteIDButton tButton = pButton as GameUISpriteIDButton;
        switch (tButton.buttonId)
        {
            case GameButtonId.Store_Mini_Buy:
                mStoreController.PurchaseProduct(GameStoreProductId.Party, tButton.name);
                break;
            case GameButtonId.Common_Map:
                ProcessBackEvent();
                break;
        }
    }

    void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
    {
        pButton.Pressed = pIsDown;
    }

    void OnStoreEvent(GameStoreController.EventState pState)
    {
        // BuyFailed leaves the mask open for another try.
        if (pState == GameStoreController.EventState.BuySuccessful)
        {
            Finish(GameButtonId.Store_Mini_BuySucceed);
        }
    }

    /// <summary>
    /// Closes the store and leaves for the map.
    /// </summary>
    public void ProcessBackEvent()
    {
        if (mFinished)
        {
            return;
        }
        // The store raises Closed here first; OnStoreEvent ignores it, so only the Finish below
        // reports.
        GameStoreController.SharedController.ProcessBackEvent();
        Finish(GameButtonId.Common_Map);
    }

    void Finish(GameButtonId pButtonId)
    {
        if (mFinished)
        {
            return;
        }
        mFinished = true;
        if (onSceneLockMaskProcessFinished != null)
        {
            onSceneLockMaskProcessFinished(pButtonId);
        }
        Destroy(gameObject);
    }
}
