/*
 * Tests the in-game store and the unlock button against the billing service, whose AnswerPaid flag
 * decides whether a purchase is paid. StartAs restarts the game with a chosen user group written
 * to PlayerPrefs, registers every product with billing at 1.99 USD and waits until the store is
 * supported. Buy subscribes to store events, starts a purchase, checks and answers the result
 * alert and waits for processing to end. The tests share static singletons such as
 * GameData.SharedData, so each one begins with StartAs, and the assembly attribute in TestWorld
 * keeps tests from running in parallel.
 */
using System.Collections.Generic;
using Xunit;
using UnityEngine;
using Prime31;
using TabTale;
using TabTale.Plugins.PSDK;
using TallenorCommon.GlobalCommon;
using TallenorCommon.DressOrganization;

public class StoreTests
{
    /// <summary>
    /// Every bundle id checked below is this prefix plus a suffix naming the product and group,
    /// such as "party_a".
    /// </summary>
    const string Prefix = "com.examplestudio.bride_";
    /// <summary>
    /// Buy compares the shown alert message with Localization.Get of this key.
    /// </summary>
    const string Succeed = "txt_prompt_info_store_purchase_succeed";
    /// <summary>
    /// Every scene group B must be able to enter once it owns the full content.
    /// </summary>
    static readonly GameSceneId[] AllScenes = { GameSceneId.Spa, GameSceneId.MakeUp, GameSceneId.DressUp, GameSceneId.GroomDress, GameSceneId.Photo, GameSceneId.Dance, GameSceneId.Home };

    [Fact]
    public void AnUnpaidPurchaseFailsShowsTheFailedAlertAndObtainsNothing()
    {
        // AnswerPaid is not set in this test, and the purchase is expected to fail.
        StartAs(UserGroup.A);

        Assert.Equal(GameStoreController.EventState.BuyFailed, Buy(GameStoreProductId.FullVersion, "txt_prompt_info_store_purchase_failed"));
        GameData tData = GameData.SharedData;
        Assert.False(tData.HasAnyStorePurchase());
        Assert.False(tData.AdsIsRemoved);
        Assert.All(tData.StoreProductDatas, tProduct => Assert.False(tProduct.IsObtained()));
        Assert.DoesNotContain(TallenorAdRewardController.SharedController.RecordedEvents, tEvent => tEvent.Key == "On_Purchase");
    }

    [Fact]
    public void PaidPartyAndNoAdsGiveTheirContentsAndSurviveAReload()
    {
        StartAs(UserGroup.A);
        // From here on, billing answers each purchase as paid.
        PsdkBillingService.AnswerPaid = true;

        // In group A, Party opens Dance and GroomDress but not Spa, and leaves ads on.
        Assert.Equal(GameStoreController.EventState.BuySuccessful, Buy(GameStoreProductId.Party, Succeed));
        GameData tData = GameData.SharedData;
        Assert.True(tData.IsSceneReleasedAllowEnter(GameSceneId.Dance));
        Assert.True(tData.IsSceneReleasedAllowEnter(GameSceneId.GroomDress));
        Assert.False(tData.IsSceneReleasedAllowEnter(GameSceneId.Spa));
        Assert.False(tData.AdsIsRemoved);
        Assert.True(tData.HasAnyStorePurchase());
        // The purchase event carries the scene name "Cover", the scene the game starts on.
        Assert.Contains(TallenorAdRewardController.SharedController.RecordedEvents,
            tEvent => tEvent.Key == "On_Purchase" && tEvent.Value.ContainsKey("Scene_Name") && tEvent.Value["Scene_Name"] == "Cover");
        // The first reported purchase is Party, at the 1.99 USD that StartAs registered, reported
        // as the pair ("USD 1.99", "USD").
        Assert.Equal(new KeyValuePair<string, string>("USD 1.99", "USD"), TallenorAdRewardController.SharedController.AppFlyerService.ReportedPurchases[0]);

        Assert.Equal(GameStoreController.EventState.BuySuccessful, Buy(GameStoreProductId.NoAds, Succeed));
        Assert.True(tData.AdsIsRemoved);
        // Buying an owned product again fails when billing does not pay.
        PsdkBillingService.AnswerPaid = false;
        Assert.Equal(GameStoreController.EventState.BuyFailed, Buy(GameStoreProductId.NoAds, "txt_prompt_info_store_purchase_failed"));

        // PlayerPrefs survive the restart, so the owned products and removed ads must be read back
        // from the stored record.
        TestWorld.Restart(false);
        tData = GameData.SharedData;
        Assert.True(tData.HasAnyStorePurchase());
        Assert.True(tData.AdsIsRemoved);
        Assert.True(tData.StoreProductDatas[(int)GameStoreProductId.Party].IsObtained());
        // Owning Party and NoAds does not mark FullVersion as obtained.
        Assert.False(tData.StoreProductDatas[(int)GameStoreProductId.FullVersion].IsObtained());
    }

    [Fact]
    public void GroupBBuysNoAdsAloneOrTheFullVersionForAnyLock()
    {
        StartAs(UserGroup.B);
        PsdkBillingService.AnswerPaid = true;
        GameData tData = GameData.SharedData;
        // Group B gets the "_b" bundle ids.
        Assert.Equal(Prefix + "noads_b", tData.StoreProductDatas[(int)GameStoreProductId.NoAds].BundleId);

        Assert.Equal(GameStoreController.EventState.BuySuccessful, Buy(GameStoreProductId.NoAds, Succeed));
        Assert.True(tData.AdsIsRemoved);
        // In group B, NoAds removes ads but opens no scene.
        Assert.False(tData.IsSceneReleasedAllowEnter(GameSceneId.Dance));

        // In group B, buying Party opens every scene in AllScenes and lifts the invitation limit,
        // and after the reload FullVersion reads as obtained.
        Assert.Equal(GameStoreController.EventState.BuySuccessful, Buy(GameStoreProductId.Party, Succeed));
        Assert.All(AllScenes, tScene => Assert.True(tData.IsSceneReleasedAllowEnter(tScene)));
        Assert.True(tData.InvitationTimesLimitationIsReleased);

        TestWorld.Restart(false);
        Assert.Equal(UserGroup.B, GameData.SharedData.Group);
        Assert.True(GameData.SharedData.StoreProductDatas[(int)GameStoreProductId.FullVersion].IsObtained());
    }

    [Fact]
    public void BundleIdsFollowTheUserGroupAndPricesComeFromTheStore()
    {
        StartAs(UserGroup.A);
        GamePluginManager tManager = GamePluginManager.ShareManager;
        string[] tIdsA = { "fullversion_a", "spa_a", "studio_a", "party_a", "home_a1", "dressup_makeup_a", "noads_a" };
        // The index is cast to GameStoreProductId, so tIdsA[i] must line up with enum value i and
        // with StoreProductDatas[i].
        for (int i = 0; i < tIdsA.Length; i++)
        {
            GameStoreProductId tId = (GameStoreProductId)i;
            Assert.Equal(Prefix + tIdsA[i], tManager.StoreProductBundleIdentifier(tId));
            Assert.Equal(Prefix + tIdsA[i], GameData.SharedData.StoreProductDatas[i].BundleId);
            // Without the third argument, every product maps to "fullversion_b" for group B; with
            // true, NoAds keeps its own "noads_b".
            Assert.Equal(Prefix + "fullversion_b", tManager.StoreProductBundleIdentifierForUserGroup(tId, UserGroup.B));
            Assert.Equal(Prefix + (tId == GameStoreProductId.NoAds ? "noads_b" : "fullversion_b"),
                tManager.StoreProductBundleIdentifierForUserGroup(tId, UserGroup.B, true));
        }

        // The label's name carries the bundle id, and the price update is expected to write "3"
        // into it.
        UILabel tLabel = new GameObject("Label - Price - " + Prefix + "party_a").AddComponent<UILabel>();
        // Party is registered again at 3 USD after StartAs registered it at 1.99, so the label and
        // product data must show 3.
        PSDKMgr.Instance.GetBilling().AddProduct(Prefix + "party_a", 3m, "USD");
        // The game updates the prices once billing is ready.
        Assert.False(tManager.StoreProductInfoIsUpdated);
        // If RunUntil returns false within its limit of 10, the test fails.
        Assert.True(EngineHost.RunUntil(() => tManager.StoreProductInfoIsUpdated, 10));
        // While the update runs, an on-screen GUI label reads "Updating products...".
        Assert.Contains("Updating products...", EngineHost.GuiLabels);
        Assert.Equal("3", tLabel.text);
        // The product data keeps a formatted price ending in "3.00", while the label gets the
        // plain "3".
        Assert.EndsWith("3.00", GameData.SharedData.StoreProductDatas[(int)GameStoreProductId.Party].Price);
    }

    [Fact]
    public void EachContentIsObtainedOnlyWhenAllItNamesAreGiven()
    {
        StartAs(UserGroup.A);
        GameData tData = GameData.SharedData;
        // These contents are built directly, apart from the store's products, and they read the
        // shared game state.
        GameStoreProductItemContentSceneLimitationData tScenes = new GameStoreProductItemContentSceneLimitationData(GameSceneId.Dance, GameSceneId.GroomDress);
        GameStoreProductItemContentDressModelPackData tPacks = new GameStoreProductItemContentDressModelPackData("dressup", "makeup");
        GameStoreProductItemContentRemoveAdsData tAds = new GameStoreProductItemContentRemoveAdsData();
        GameStoreProductItemContentInvitationLimitationData tInvitation = new GameStoreProductItemContentInvitationLimitationData();
        TallenorStoreProductItemData tProduct = new TallenorStoreProductItemData("x", tScenes, tPacks, tAds, tInvitation);
        Assert.False(tScenes.IsObtained() || tPacks.IsObtained() || tAds.IsObtained() || tInvitation.IsObtained());

        tData.ReleaseSceneAllowEnter(new GameSceneId[] { GameSceneId.Dance }, true);
        // Only the "dressup" pack is unlocked; "makeup" stays locked, so the pack content is not
        // yet obtained.
        TallenorDressAssetManager.SharedManager.UnlockDressModelPack(new string[] { "dressup" }, true);
        tAds.Obtain(true);
        // Ads and invitation contents count as obtained after Obtain with either bool value.
        tInvitation.Obtain(false);
        Assert.False(tScenes.IsObtained());
        Assert.False(tPacks.IsObtained());
        Assert.True(tAds.IsObtained() && tInvitation.IsObtained());
        // A product counts as obtained only when every one of its contents is obtained.
        Assert.False(tProduct.IsObtained());

        // Obtain on the scene and pack contents releases the rest of what they name.
        tScenes.Obtain(false);
        tPacks.Obtain(false);
        Assert.True(tProduct.IsObtained());
        // With false, the call takes GroomDress's release back, so the scene content is no longer
        // obtained.
        tData.ReleaseSceneAllowEnter(new GameSceneId[] { GameSceneId.GroomDress }, false);
        Assert.False(tScenes.IsObtained());

        // A content that names no scenes or packs counts as obtained, since nothing it names is
        // missing.
        Assert.True(new GameStoreProductItemContentSceneLimitationData().IsObtained());
        Assert.True(new GameStoreProductItemContentDressModelPackData().IsObtained());
    }

    [Fact]
    public void UnlockableButtonShowsTheLockOnlyForGroupBWithoutAPurchase()
    {
        StartAs(UserGroup.B);
        // In group B, with no purchase and no ready ad, the lock overlay shows.
        UnlockableButton tLocked = NewButton();
        EngineHost.Frame();
        Assert.True(tLocked.lockTarget.gameObject.activeSelf);
        Assert.False(tLocked.getFreeTarget.gameObject.activeSelf);

        // With an ad ready, the free overlay shows instead, and a Rewarded_Videos event is logged
        // with impression "Cover_veil", from scene "Cover" and itemId "veil".
        TallenorAdRewardController.SharedController.HasReadyAd = true;
        UnlockableButton tFree = NewButton();
        EngineHost.Frame();
        Assert.False(tFree.lockTarget.gameObject.activeSelf);
        Assert.True(tFree.getFreeTarget.gameObject.activeSelf);
        Assert.Contains(TallenorAdRewardController.SharedController.RecordedEvents,
            tEvent => tEvent.Key == "Rewarded_Videos" && tEvent.Value["Video_Available_Impression"] == "Cover_veil");

        // The purchase is made by bundle id, outside the store flow; after NoAds, group B shows
        // neither overlay.
        GameData.SharedData.PurchaseStoreProduct(Prefix + "noads_b", true);
        AssertNoOverlay(NewButton());

        // Group A shows no overlay, even with an ad ready.
        StartAs(UserGroup.A);
        TallenorAdRewardController.SharedController.HasReadyAd = true;
        AssertNoOverlay(NewButton());
    }

    static void StartAs(UserGroup pGroup)
    {
        // An alert left over from an earlier test is cancelled, so Buy's wait for ShowingAlert
        // only sees a new one.
        if (EtceteraAndroid.ShowingAlert != null)
        {
            EtceteraAndroidManager.CancelAlert();
        }
        // The group is written after Start has wiped PlayerPrefs and before the main object reads
        // them.
        TestWorld.Start(delegate { PlayerPrefs.SetInt("UserGroup", (int)pGroup); });
        foreach (TallenorStoreProductItemData tProduct in GameData.SharedData.StoreProductDatas)
        {
            // Each product is registered under the bundle id of the current group, so billing can
            // answer its purchases and prices.
            PSDKMgr.Instance.GetBilling().AddProduct(tProduct.BundleId, 1.99m, "USD");
        }
        // Waits until the plugin manager reports store support.
        Assert.True(EngineHost.RunUntil(() => GamePluginManager.ShareManager.StoreKitIsSupported, 10));
    }

    /// <summary>
    /// Buys through the game's store, answers the result alert with its button and gives the store event.
    /// </summary>
    static GameStoreController.EventState Buy(GameStoreProductId pId, string pAlertKey)
    {
        GameStoreController tStore = GameStoreController.SharedController;
        // If no store event arrives, Buy returns Opened, which fails the state checks in the
        // tests.
        GameStoreController.EventState tState = GameStoreController.EventState.Opened;
        System.Action<GameStoreController.EventState> tListener = delegate(GameStoreController.EventState pState) { tState = pState; };
        // The listener is added before PurchaseProduct, so an event raised during the call is not
        // missed, and it is removed at the end so listeners do not pile up on the shared
        // controller.
        tStore.onStoreEvent += tListener;
        tStore.PurchaseProduct(pId);
        Assert.True(EngineHost.RunUntil(() => EtceteraAndroid.ShowingAlert != null, 30));
        Assert.Equal(Localization.Get(pAlertKey), EtceteraAndroid.ShowingAlert.Message);
        // Presses the alert's positive button; the store then has to leave its processing state
        // within the limit of 30.
        EtceteraAndroidManager.ClickAlertButton(EtceteraAndroid.ShowingAlert.PositiveButton);
        Assert.True(EngineHost.RunUntil(() => !tStore.StoreIsProcessing, 30));
        tStore.onStoreEvent -= tListener;
        return tState;
    }

    /// <summary>
    /// A button as a prefab holds it: both overlays showing, then a live copy (Awake now, Start next frame).
    /// </summary>
    static UnlockableButton NewButton()
    {
        GameObject tAsset = EngineHost.NewAsset("Button");
        UnlockableButton tButton = tAsset.AddComponent<UnlockableButton>();
        // This item id is the part of the ad event impression that follows the scene name.
        tButton.itemId = "veil";
        tButton.lockTarget = NewSprite(tAsset, "Lock");
        tButton.getFreeTarget = NewSprite(tAsset, "Get Free");
        // Unity's Instantiate copies the child sprites too, and the copy's lockTarget and
        // getFreeTarget point to the copy's own children.
        return Object.Instantiate(tAsset).GetComponent<UnlockableButton>();
    }

    static UISprite NewSprite(GameObject pParent, string pName)
    {
        GameObject tObject = new GameObject(pName);
        // The sprite is parented under the asset so that Instantiate copies it along with the
        // button.
        tObject.transform.parent = pParent.transform;
        return tObject.AddComponent<UISprite>();
    }

    static void AssertNoOverlay(UnlockableButton pButton)
    {
        // One frame lets the button's Start run before the overlays are checked.
        EngineHost.Frame();
        Assert.False(pButton.lockTarget.gameObject.activeSelf);
        Assert.False(pButton.getFreeTarget.gameObject.activeSelf);
    }
}
