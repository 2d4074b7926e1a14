using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The game's store: runs purchases through the plugin manager and reports store events.
/// </summary>
public class GameStoreController : MonoBehaviour
{
    public enum EventState
    {
        Opened,
        Closed,
        BuySuccessful,
        BuyFailed,
        Restored,
    }

    static GameStoreController mSharedController;

    public static GameStoreController SharedController
    {
        get { return mSharedController; }
    }

    public event Action<EventState> onStoreEvent;
    public event Action<string> onStoreProductButtonClickEvent;
    public event Action<EventState> onStoreProcressButtonClickEvent;

    /// <summary>
    /// True while a purchase runs.
    /// </summary>
    public bool StoreIsProcessing { get; private set; }

    void Awake()
    {
        mSharedController = this;
    }

    /// <summary>
    /// The prices are updated once, when billing has reported ready.
    /// </summary>
    IEnumerator Start()
    {
        while (!GamePluginManager.ShareManager.StoreKitIsSupported)
        {
            yield return null;
        }
        yield return StartCoroutine(GamePluginManager.ShareManager.StoreKitUpdateProductInfos());
    }

    /// <summary>
    /// Reports the click of pButtonName (when given), then buys pProductId. Ignored while a
    /// purchase runs.
    /// </summary>
    public void PurchaseProduct(GameStoreProductId pProductId, string pButtonName = null)
    {
        if (StoreIsProcessing)
        {
            return;
        }
        if (pButtonName != null && onStoreProductButtonClickEvent != null)
        {
            onStoreProductButtonClickEvent(pButtonName);
        }
        StoreIsProcessing = true;
        StartCoroutine(PurchaseProductProcess(pProductId));
    }

    IEnumerator PurchaseProductProcess(GameStoreProductId pProductId)
    {
        GamePluginManager tPluginManager = GamePluginManager.ShareManager;
        string tBundleId = tPluginManager.StoreProductBundleIdentifierForUserGroup(pProductId, GameData.SharedData.Group, true);
        yield return StartCoroutine(tPluginManager.StoreKitPurchaseProduct(tBundleId));

        StoreIsProcessing = false;
        // 1: ProcessSucceed.
        RaiseStoreEvent(tPluginManager.WorkProcessResult == 1 ? EventState.BuySuccessful : EventState.BuyFailed);
    }

    /// <summary>
    /// Closes the store: reports Closed as a button and a store event. A running purchase is
    /// left to the billing and still reports its result.
    /// </summary>
    public void ProcessBackEvent()
    {
        if (onStoreProcressButtonClickEvent != null)
        {
            onStoreProcressButtonClickEvent(EventState.Closed);
        }
        RaiseStoreEvent(EventState.Closed);
    }

    void RaiseStoreEvent(EventState pState)
    {
        if (onStoreEvent != null)
        {
            onStoreEvent(pState);
        }
    }
}
