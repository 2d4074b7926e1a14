using UnityEngine;
using System.Collections;
using TallenorCommon.GlobalCommon;
using TallenorCommon.DressOrganization;
using TallenorCommon.EmbeddedAdvertising;
using System.Collections.Generic;

#if UNITY_ANDROID
using Prime31;
#endif

using TabTale.Plugins.PSDK;
using TabTale;

public class GamePluginManager : MonoBehaviour
{
    //===============================================================
    // Main Plugin Manager Instance
    //===============================================================
    // Plugin Manager Instance
    private static GamePluginManager mSharedManager;
    public static GamePluginManager ShareManager
    {
        get
        {
            if (mSharedManager == null)
            {
                GameObject tSharedObject = new GameObject("Main Plugin Manager");

                mSharedManager = tSharedObject.AddComponent<GamePluginManager>();

                mSharedManager.InitAppSettings();
            }

            return mSharedManager;
        }
    }

    // Langauge
    private GameLanguage mLanguage;
    public GameLanguage Language
    {
        get { return mLanguage; }
    }

    //===============================================================
    // App Settings
    //===============================================================
    // Bundle Identifier
    private string mAppBundleIdentifier;

    // App Read
    private string mAppLinkUrl;
    private string mAppContestLinkUrl;
    private string mAppMoreGamesLinkUrl;
    private string mAppLikeFacebookAppUrl;
    private string mAppLikeFacebookWebUrl;

    // IAP Products
    private string[] mAppStoreProductBundleIdentifiers;
    public string StoreProductBundleIdentifierForUserGroup(GameStoreProductId pProductId, UserGroup userGroup, bool isExact = false)
    {
        int temp = (int)pProductId;
        if (userGroup == UserGroup.A)
        {
            temp = 7 + temp;
        }

        else if (userGroup == UserGroup.B)
        {
            if (isExact && temp == 6)
            {
                temp = 15;
            }
            else
            {
                temp = 14;
            }
        }

        if (temp >= 0 && temp >= 0 && temp < mAppStoreProductBundleIdentifiers.Length)
        {
            return mAppStoreProductBundleIdentifiers[temp];
        }
        return null;
    }

    public string StoreProductBundleIdentifier(GameStoreProductId pProductId)
    {
        return StoreProductBundleIdentifierForUserGroup(pProductId, GameData.SharedData.Group);
    }

    // Flurry API Key
    private string mFlurryApiKey;

    // Apps Flyer dev key
    private string mAppsFlyerApiKey;

    // IAP Support
    private bool mIsIAPSupported;

    // 市场分离
    private bool mIsAmazonAppStore;

    public bool IsParentalGateEnabled
    {
        get { return false; }
    }

    public bool IsMoreGameEnabled
    {
        get { return !string.IsNullOrEmpty(mAppMoreGamesLinkUrl); }
    }

    public bool IsPromotionEnabled
    {
        get { return true; }
    }

    public string AppLink
    {
        get { return Localization.Get("txt_app_display_name") + " : " + mAppLinkUrl; }
    }

    public string AppHyperlink
    {
        get { return "<a href=\"" + mAppLinkUrl + "\">(" + Localization.Get("txt_app_display_name") + ")</a>"; }
    }

    public bool IsAppStoreUrlLinkForceOutSide
    {
        get { return mIsAmazonAppStore; }
    }

    public bool IsGFWCustomized
    {
        get { return false; }
    }

    public bool IsSocialAvailable
    {
        get { return true; }
    }

    public bool BackKeyIsTouched
    {
        get { return Input.GetKeyUp(KeyCode.Escape); }
    }

    public bool FrontFacingCameraIsReversed
    {
        get
        {
            // kindle fire hd, 7-inch version need reverse
            bool isKindleFireHD7inchRequireReverseAttr = SystemInfo.deviceModel.Contains("Amazon KF") // all Amazon KF series are 7-inch
              && !SystemInfo.deviceModel.Contains("KFJW"); // but KFJW is a 8.9-inch
            return !isKindleFireHD7inchRequireReverseAttr;
        }
    }
    public bool BackFacingCameraIsReversed
    {
        // kindle fire HD, 8.9W is NOT requie back cam reverse
        get { return SystemInfo.deviceModel.Contains("Amazon KF"); }
    }

    public bool ShouldCleanAssetsAfterSceneExited
    {
        get { return true; }
    }

    
    public float ScreenshotScaleRatio
    {
        get
        {
            if (TallenorPlatformSpecialSettings.IsHighResolutionDevice)
            {
                return 0.5f;
            }

            if (TallenorPlatformSpecialSettings.IsLowEndDevice && !TallenorPlatformSpecialSettings.IsLowResolutionDevice)
            {
                return 0.5f;
            }

            return 1.0f;
        }
    }

    //===============================================================
    // Game Life Cycle
    //===============================================================
    private static bool mInitialized;
    private void Awake()
    {
        if (mSharedManager != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this);

        Debug.Log("Application.streamingAssetsPath: " + Application.streamingAssetsPath);
    }

    private void Start()
    {
        indicatorMaskTexture = Resources.Load(TallenorGlobalDefs.ResourceName_TextureWhite, typeof(Texture2D)) as Texture2D;

        mIndicatorMaskArea.Set(0.0f, 0.0f, Screen.width, Screen.height);

        mIndicatorTextSize = Screen.height / 640; // 16 size for resolution 480 * 640
        if (mIndicatorTextSize < 1)
        {
            mIndicatorTextSize = 1;
        }
        mIndicatorTextSize *= 16;
        mIndicatorTextArea.Set(0.0f, Screen.height / 2 + mIndicatorTextSize, Screen.width, mIndicatorTextSize * 2);

#if UNITY_ANDROID
        Debug.LogWarning("SystemInfo.operatingSystem is:" + SystemInfo.operatingSystem);
        int tOsMajorVersion = 0;

        string tOsVersion = SystemInfo.operatingSystem.Replace("Android OS ", string.Empty);
        int.TryParse(tOsVersion.Split('.', ' ')[0], out tOsMajorVersion);
        if (tOsMajorVersion >= 4)
        {
            EtceteraAndroid.initTTS();
            EtceteraAndroid.setAlertDialogTheme(2);
        }
#endif
    }

    private void OnApplicationPause(bool paused)
    {
    }

    //===============================================================
    // Initialization
    //===============================================================
    public void Init()
    {
        if (mInitialized)
        {
            return;
        }
        mInitialized = true;

        // Init Plugins
        InitPluginInstances();

        // Init Language
        InitLanguage();
        PsdkEventSystem.Instance.onPsdkReady += InitPSDK;

        TallenorAppShelfIconController.InitAd("http://studio.example/unity_more_apps/bride_moreapps.json");
        TallenorAppShelfIconController.SharedController.gameObject.transform.parent = transform;

        GameData.SharedData.SessionNumber = GameData.SharedData.SessionNumber + 1;
        StoreProductInfoIsUpdated = false;
    }

    public void Clean()
    {
    }

    public bool IsRestoreSucceed
    {
        get { return mIsRestoreSucceed; }
    }

        private bool mIsPsdkInitialized;
        private void InitPSDK()
        {
            if(mIsPsdkInitialized){
                return;
            }
            mIsPsdkInitialized = true;
            PsdkEventSystem.Instance.onBillingInit += onBillerReady;
            PsdkEventSystem.Instance.onBillingPurchaseRestored += onTransactionsRestored;
            PsdkEventSystem.Instance.onBillingPurchased += onBillingPurchased;
            PSDKMgr.Instance.GetBilling().InitBilling();
            PSDKMgr.Instance.GetSocial().Init();
            PSDKMgr.Instance.AppIsReady();
        }

        private void onBillingPurchased(PurchaseIAPResult iapResult)
        {
            switch (iapResult.result)
            {
                
                case PurchaseIAPResultCode.Success:
                    onPurchased(iapResult.purchasedItem);

                    break;

                case PurchaseIAPResultCode.Cancelled:
                    
                    onPurchaseCancelled();
                    break;

                case PurchaseIAPResultCode.Failed:
                    
                    onPurchaseFailed();
                    break;
            }
        }
        private void onBillerReady (BillerErrors billerErrors)
        {
            if (billerErrors == BillerErrors.None)
            {
                mIsIAPSupported = true;
            }
        }

        private void onTransactionsRestored(bool success)
        {
            if(success){
                StartCoroutine(updateRestoreData());
            }
        }

        private IEnumerator updateRestoreData()
        {
            while (!TallenorDressController.SharedController.AllBasicDressPrepareIsReady)
            {
                yield return new WaitForEndOfFrame();
            }
            mIsRestoreSucceed = true;

            GameMainController.SharedController.UpdateStoreProductItemPriceLabels();
        }

        private void onPurchased(InAppPurchasableItem inAppPurchaseableItem)
        {
            Debug.Log("Product has now been purchased" + inAppPurchaseableItem.name);
            if(mCurrentPurchaseItem == null)
            {
                GameData.SharedData.PurchaseStoreProduct(inAppPurchaseableItem.id, true);

                return; 
            }

            if(mCurrentPurchaseItem == inAppPurchaseableItem.id)
            {
                mProcessResult = ProcessResult.ProcessSucceed;
                if (TallenorAdRewardController.SharedController.AppFlyerService != null)
                {
                    string priceStr = inAppPurchaseableItem.localizedPrice;
                    Debug.Log("unibill - appFlyer - "+priceStr+" "+ inAppPurchaseableItem.currency);
                    TallenorAdRewardController.SharedController.AppFlyerService.ReportPurchase(priceStr, inAppPurchaseableItem.currency);
                }
            }
        }

        private void onPurchaseCancelled()
        {
            if (mCurrentPurchaseItem == null)
            {
                Debug.LogWarning("GamePluginManager -> unibill onCancelled null !!");
                return; 
            }
            mProcessResult = ProcessResult.ProcessCancelled;
            Debug.LogWarning("GamePluginManager -> unibill onCancelled cancelled !!");
        }

        private void onPurchaseFailed()
        {
            Debug.Log("Tomas->>>onFailed1");
            if (mCurrentPurchaseItem == null)
            {
                Debug.Log("Tomas->>>onFailed2");
                Debug.LogWarning("GamePluginManager -> unibill onFailed null !!");
                return; 
            }
            Debug.Log("Tomas->>>onFailed3");
            mProcessResult = ProcessResult.ProcessFailed;
            Debug.LogWarning("GamePluginManager -> unibill onFailed failed !!");
        }

        private string mCurrentPurchaseItem;
        private bool mIsRestoreSucceed;

        public int WorkProcessResult
        {
            get { return (int)mProcessResult; }
        }

    private void InitAppSettings()
    {
#if UNITY_ANDROID
        mIsAmazonAppStore = false;
        // unitybilling android unsupported
        mIsIAPSupported = false;
#endif

        string itemIdPrefix;
        if (mIsAmazonAppStore)
        {
            mAppBundleIdentifier = "com.examplestudio.brideamazon";
            mAppLinkUrl = "amzn://apps/android?p=" + mAppBundleIdentifier;
            itemIdPrefix = mAppBundleIdentifier + "_";
        }
        else
        {
            mAppBundleIdentifier = "com.examplestudio.bride";
            mAppLinkUrl = "https://play.google.com/store/apps/details?id=" + mAppBundleIdentifier;
            itemIdPrefix = mAppBundleIdentifier + "_";
        }
            
        mAppStoreProductBundleIdentifiers = new string[]
        {
            itemIdPrefix + "fullversion",
            itemIdPrefix + "spa",
            itemIdPrefix + "studio",
            itemIdPrefix + "party",
            itemIdPrefix + "home",
            itemIdPrefix + "dressup_makeup",
            itemIdPrefix + "noads",
            itemIdPrefix + "fullversion_a",
            itemIdPrefix + "spa_a",
            itemIdPrefix + "studio_a",
            itemIdPrefix + "party_a",
            itemIdPrefix + "home_a1",
            itemIdPrefix + "dressup_makeup_a",
            itemIdPrefix + "noads_a",
            itemIdPrefix + "fullversion_b",
            itemIdPrefix + "noads_b",
        };

        mAppContestLinkUrl = "http://studio.example/fashionkids/Wedding/Featured.html";

        if (mIsAmazonAppStore)
        {
            mAppMoreGamesLinkUrl = "amzn://apps/android?s=examplestudio&showAll=1";
        }
        else
        {
            mAppMoreGamesLinkUrl = "https://play.google.com/store/apps/developer?id=Example+Studio";
        }

        mLastAlbumImageId = 0;

        mAppLikeFacebookAppUrl = "fb://profile/YOUR_FACEBOOK_PAGE_ID";
        mAppLikeFacebookWebUrl = "https://www.facebook.com/examplestudio";

        foreach (WebCamDevice tCamera in WebCamTexture.devices)
        {
            if (mForeWebCamDeviceName == null && tCamera.isFrontFacing)
            {
                mForeWebCamDeviceName = tCamera.name;
            }
            else if (mBackWebCamDeviceName == null && !tCamera.isFrontFacing)
            {
                mBackWebCamDeviceName = tCamera.name;
            }
        }
    }
        private string mForeWebCamDeviceName;
        public string ForeWebCamDeviceName
        {
            get { return mForeWebCamDeviceName; }
        }
        private string mBackWebCamDeviceName;
        public string BackWebCamDeviceName
        {
            get { return mBackWebCamDeviceName; }
        }

    private void InitPluginInstances()
    {

    }

    private void InitLanguage()
    {
        // Default language is English
        mLanguage = GameLanguage.English;

        // Get system language
        RuntimePlatform tRuntimePlatform = Application.platform;
#if UNITY_ANDROID
        if (tRuntimePlatform == RuntimePlatform.Android)         // Language codes are defined in ISO 639-1, e.g. zh_CN, zh_TW, ja, ko. Read http://developer.android.com/reference/java/util/Locale.html for details.
        {
            string tLanguage = TallenorCommonAndroid.GetCurrentLanguage();

            if (tLanguage.StartsWith("zh_CN"))
            {
                mLanguage = GameLanguage.ChineseSimplified;
            }
            else if (tLanguage.StartsWith("ja"))
            {
                mLanguage = GameLanguage.Japanese;
            }
            else if (tLanguage.StartsWith("ko"))
            {
                mLanguage = GameLanguage.Korean;
            }
            else if (tLanguage.StartsWith("zh_TW") || tLanguage.StartsWith("zh_HK"))
            {
                mLanguage = GameLanguage.ChineseTraditional;
            }
            else if (tLanguage.StartsWith("ru"))
            {
                mLanguage = GameLanguage.Russia;
            }
        }
        else
#endif
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                    mLanguage = GameLanguage.ChineseSimplified;
                    break;

                case SystemLanguage.Japanese:
                    mLanguage = GameLanguage.Japanese;
                    break;

                case SystemLanguage.Korean:
                    mLanguage = GameLanguage.Korean;
                    break;

                case SystemLanguage.Russian:
                    mLanguage = GameLanguage.Russia;
                    break;
                default:
                    break;
            }
        }

        // Make Custom Localization Lib Effect
        Localization.localizationHasBeenSet = true;
        switch (mLanguage)
        {
            case GameLanguage.ChineseSimplified:
                Localization.language = "language_zh_hans";
                break;

            case GameLanguage.Japanese:
                Localization.language = "language_ja";
                break;

            case GameLanguage.Korean:
                Localization.language = "language_ko";
                break;

            case GameLanguage.ChineseTraditional:
                Localization.language = "language_zh_hant";
                break;
            case GameLanguage.Russia:
                Localization.language = "language_ru";
                break;
            default:
                Localization.language = "language_en";
                break;                 
        }
    }

    //===============================================================
    // Activity Indicator
    //===============================================================
    private bool mIndicatorIsShowing;
    public Texture2D indicatorMaskTexture;
    private Rect mIndicatorMaskArea = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
    public string indicatorText = string.Empty;
    private GUIStyle mIndicatorTextGuiStyle;
    private int mIndicatorTextSize = 16;
    private Rect mIndicatorTextArea = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

    public void StartActivityIndicator(string pIndicatorText)
    {
        mIndicatorIsShowing = true;
        indicatorText = pIndicatorText;

        //Native Indicator
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
    }

    public void StopActivityIndicator()
    {
        mIndicatorIsShowing = false;
        indicatorText = string.Empty;

        Handheld.StopActivityIndicator();
    }

    private void OnGUI()
    {
        if (mIndicatorIsShowing)
        {
            // show mask
            if (indicatorMaskTexture != null)
            {
                GUI.color = new Color(0, 0, 0, 0.5f);
                GUI.DrawTexture(mIndicatorMaskArea, indicatorMaskTexture);
                GUI.color = Color.white;
            }

            // show indicator string
            if (!string.IsNullOrEmpty(indicatorText))
            {
                mIndicatorTextGuiStyle = new GUIStyle(GUI.skin.label);
                mIndicatorTextGuiStyle.alignment = TextAnchor.MiddleCenter;
                mIndicatorTextGuiStyle.fontSize = mIndicatorTextSize;

                GUI.Label(mIndicatorTextArea, indicatorText, mIndicatorTextGuiStyle);
            }
        }
    }

    //===============================================================
    // Process
    //===============================================================
    private enum ProcessResult
    {
        None = 0,
        ProcessSucceed,
        ProcessFailed,
        ProcessCancelled,
    }

    private ProcessResult mProcessResult;
    private string mProcessResultInfo;

    //===============================================================
    // Share Content
    //===============================================================
    public IEnumerator ShareContentBySinaWeibo(string pImagePath, string pTitle, string pContent)
    {
        StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;

        TallenorCommonAndroid.shareContentSucceeded += ShareContentSucceed;
        TallenorCommonAndroid.shareContentCancelled += ShareContentCancelled;
        TallenorCommonAndroid.shareContentFailed += ShareContentFailed;
        TallenorCommonAndroid.ShareContentBySinaWeibo(pImagePath, pContent);

        // for device
        if (Application.platform == RuntimePlatform.Android)
        {
            while (mProcessResult == ProcessResult.None)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // just for test
        else
        {
            yield return new WaitForSeconds(1.0f);
            ShareContentSucceed();
        }

        TallenorCommonAndroid.shareContentSucceeded -= ShareContentSucceed;
        TallenorCommonAndroid.shareContentCancelled -= ShareContentCancelled;
        TallenorCommonAndroid.shareContentFailed -= ShareContentFailed;

        StopActivityIndicator();

        switch (mProcessResult)
        {
            case ProcessResult.ProcessSucceed:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_share_sinaweibo_succeed"),
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;

            case ProcessResult.ProcessFailed:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_share_sinaweibo_failed") + "\n" + mProcessResultInfo,
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;

            case ProcessResult.ProcessCancelled:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_share_sinaweibo_cancelled"),
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;
        }
    }

    public IEnumerator ShareContentByFacebook(string pImagePath, string pTitle, string pContent)
    {
        StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;

        TallenorCommonAndroid.shareContentSucceeded += ShareContentSucceed;
        TallenorCommonAndroid.shareContentCancelled += ShareContentCancelled;
        TallenorCommonAndroid.shareContentFailed += ShareContentFailed;
        TallenorCommonAndroid.ShareContentByFacebook(pImagePath, pContent);

        // for device
        if (Application.platform == RuntimePlatform.Android)
        {
            while (mProcessResult == ProcessResult.None)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // just for test
        else
        {
            yield return new WaitForSeconds(1.0f);
            ShareContentSucceed();
        }

        TallenorCommonAndroid.shareContentSucceeded -= ShareContentSucceed;
        TallenorCommonAndroid.shareContentCancelled -= ShareContentCancelled;
        TallenorCommonAndroid.shareContentFailed -= ShareContentFailed;

        StopActivityIndicator();

        switch (mProcessResult)
        {
            case ProcessResult.ProcessSucceed:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_share_facebook_succeed"),
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;

            case ProcessResult.ProcessFailed:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_share_facebook_failed") + "\n" + mProcessResultInfo,
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;

            case ProcessResult.ProcessCancelled:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_share_facebook_cancelled"),
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;
        }
    }

    public IEnumerator ShareContentByMail(string pImagePath, string pTitle, string pContent, bool pIsHTML, string pToAddress = null)
    {
        StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;

        EtceteraAndroid.showEmailComposer(pToAddress, pTitle, pContent, pIsHTML, pImagePath);

        StopActivityIndicator();

        switch (mProcessResult)
        {
            case ProcessResult.ProcessSucceed:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_share_mail_succeed"),
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;

            case ProcessResult.ProcessFailed:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_share_mail_failed") + "\n" + mProcessResultInfo,
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;

            case ProcessResult.ProcessCancelled:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_share_mail_cancelled"),
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;
        }
    }

    private void ShareContentSucceed()
    {
        Debug.Log("GamePluginManager->ShareContentSucceed.");

        mProcessResult = ProcessResult.ProcessSucceed;
    }

    private void ShareContentCancelled()
    {
        Debug.Log("GamePluginManager->ShareContentCancelled.");

        mProcessResult = ProcessResult.ProcessCancelled;
    }

    private void ShareContentFailed(string pError)
    {
        Debug.Log("GamePluginManager->ShareContentFailed: " + pError);

        mProcessResult = ProcessResult.ProcessFailed;
        mProcessResultInfo = pError;
    }

    public void ShareContentCancelledByUser()
    {
        ShareContentCancelled();
    }

    public IEnumerator ShowParentalGate(System.Action<bool> pEndAction)
    {
        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;

        yield return null;
        ParentalGateVerifyFinished(true);

        if (pEndAction != null)
        {
            pEndAction(mProcessResult == ProcessResult.ProcessSucceed);
        }
    }

    private void ParentalGateVerifyFinished(bool pIsVerified)
    {
        Debug.Log("GamePluginManager->ParentalGateClosed: " + pIsVerified);

        mProcessResult = pIsVerified ? ProcessResult.ProcessSucceed : ProcessResult.ProcessFailed;
    }

    public void ShowForParents()
    {
        
        TallenorPlatformSpecialSettings.OpenUrl("http://www.studio.example/newsdetail_2553012.html", false);
    }

    public void ShowTermsOfUse()
    {
        TallenorPlatformSpecialSettings.OpenUrl("http://studio.example/newsdetail_2553011.html", false);
    }

    public void ShowMoreApps(bool pShow)
    {
    }

    //===============================================================
    // Save To Album
    //===============================================================
    private bool mIsSavingToAlbum;
    public bool IsSavingToAlbum
    {
        get
        {
            return mIsSavingToAlbum;
        }

        set
        {
            mIsSavingToAlbum = value;
        }
    }

    public IEnumerator PhotoAlbumSaveImage(string pImagePath)
    {
        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;

        bool tIsSaved = EtceteraAndroid.saveImageToGallery(pImagePath,
            System.IO.Path.GetFileNameWithoutExtension(pImagePath));

        yield return null;

        mProcessResult =  tIsSaved ? 
            ProcessResult.ProcessSucceed : ProcessResult.ProcessFailed;

        string msg = string.Empty;
        if (mProcessResult == ProcessResult.ProcessSucceed)
        {
            msg = Localization.Get("txt_prompt_info_share_photo_album_succeed");
        }
        else
        {
            msg = Localization.Get("txt_prompt_info_share_photo_album_failed") + "\n" + mProcessResultInfo;
        }
        ShowPromptMessage(msg, 1.5f);

        mIsSavingToAlbum = false;

    }

    //===============================================================
    // Get Photo From Album
    //===============================================================
    private int mLastAlbumImageId = 0;
    private string mPickedImagePath;

    public IEnumerator PhotoAlbumPickImage(Vector2 pPosition, System.Action<TallenorTextureRefData> pPhotoAlbumImagePicked)
    {
        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;
        mPickedImagePath = null;

        EtceteraAndroidManager.albumChooserSucceededEvent += PhotoAlbumChooserSucceededEvent;
        EtceteraAndroidManager.albumChooserCancelledEvent += PhotoAlbumChooserCancelledEvent;

        mLastAlbumImageId = (mLastAlbumImageId + 1) % 20;
        string pictureName = System.IO.Path.GetFileNameWithoutExtension(GameMainController.SharedController.ScreenshotPath) + mLastAlbumImageId;

        EtceteraAndroid.promptForPictureFromAlbum(pictureName);

        // for device
        if (Application.platform == RuntimePlatform.Android)
        {
            while (mProcessResult == ProcessResult.None)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // just for test
        else
        {
            yield return new WaitForSeconds(1.0f);
            string tProjectPath = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/") + 1);
            PhotoAlbumChooserSucceededEvent(tProjectPath + "Assets/Game/UIs/dress_bg.png");
        }

        EtceteraAndroidManager.albumChooserSucceededEvent -= PhotoAlbumChooserSucceededEvent;
        EtceteraAndroidManager.albumChooserCancelledEvent -= PhotoAlbumChooserCancelledEvent;
        
        TallenorTextureRefData textureData = null;
        if (mProcessResult == ProcessResult.ProcessSucceed)
        {
            textureData = new TallenorTextureRefData(TallenorPlatformSpecialSettings.LocalPathProtocalHeader + mPickedImagePath);
        }
        if (pPhotoAlbumImagePicked != null)
        {
            pPhotoAlbumImagePicked(textureData);
        }
    }

    private void PhotoAlbumChooserCancelledEvent()
    {
        Debug.Log("GamePluginManager->PhotoAlbumChooserCancelledEvent");

        mProcessResult = ProcessResult.ProcessCancelled;
    }

    private void PhotoAlbumChooserSucceededEvent(string pImagePath)
    {
        Debug.Log("GamePluginManager->PhotoAlbumChooserSucceededEvent: " + pImagePath);
        mPickedImagePath = pImagePath;

        mProcessResult = string.IsNullOrEmpty(mPickedImagePath) ? ProcessResult.ProcessFailed : ProcessResult.ProcessSucceed;
    }

    //===============================================================
    // Popup Message
    //===============================================================
    private bool mAlertViewIsShowing;
    private string mAlertViewClickedButtonTitle;

    public IEnumerator AlertViewShow(string pTitle, string pContent, string pButtonTitle,
                                    string pOtherButtonTitle = null, System.Action<bool> pActionOtherButtonClicked = null)
    {
        Debug.Log("GamePluginManager->AlertViewShow: " + pTitle + ", " + pContent + ", " + pButtonTitle + ", " + pOtherButtonTitle);

        EtceteraAndroidManager.alertButtonClickedEvent += AlertViewButtonClicked;
        EtceteraAndroidManager.alertCancelledEvent += AlertViewCancelled;

        mAlertViewIsShowing = true;
        if (string.IsNullOrEmpty(pOtherButtonTitle))
        {
            EtceteraAndroid.showAlert(pTitle, pContent, pButtonTitle);
        }
        else
        {
            EtceteraAndroid.showAlert(pTitle, pContent, pButtonTitle, pOtherButtonTitle);
        }

        // for device
        if (Application.platform == RuntimePlatform.Android)
        {
            while (mAlertViewIsShowing)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // just for test
        else
        {
            yield return new WaitForSeconds(1.0f);
            AlertViewButtonClicked(string.IsNullOrEmpty(pOtherButtonTitle) ? pButtonTitle : (Random.value < 0.5f ? pButtonTitle : pOtherButtonTitle));
        }

        EtceteraAndroidManager.alertButtonClickedEvent -= AlertViewButtonClicked;
        EtceteraAndroidManager.alertCancelledEvent -= AlertViewCancelled;

        if (pActionOtherButtonClicked != null)
        {
            pActionOtherButtonClicked(mAlertViewClickedButtonTitle == pButtonTitle ? false : true);
        }
    }

    private void AlertViewButtonClicked(string pButtonTitle)
    {
        Debug.Log(Time.frameCount + "GamePluginManager->AlertViewButtonClicked: " + pButtonTitle);

        mAlertViewClickedButtonTitle = pButtonTitle;
        mAlertViewIsShowing = false;
    }

    private void AlertViewCancelled()
    {
        Debug.Log(Time.frameCount + "GamePluginManager->AlertViewCancelled. ");

        mAlertViewClickedButtonTitle = null;
        mAlertViewIsShowing = false;
    }

    public void ShowPromptMessage(string pMsg, float pDuration)
    {
        EtceteraAndroid.showToast(pMsg, true);
    }

    //===============================================================
    // Store Kit
    //===============================================================
    private List<string> mUnibillStoreKitPurchaseItems;

    public bool StoreKitIsSupported
    {
        get { return mIsIAPSupported; }
    }

    public bool StoreKitShouldShowPrompt
    {
        get { return true; }
    }

    public bool StoreProductInfoIsUpdated { get; set; }

    public IEnumerator StoreKitUpdateProductInfos()
    {
        StartActivityIndicator(Localization.Get("txt_loading_info_product_info_updating"));

        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;

        List<TallenorStoreProductItemData> productDatas = GameData.SharedData.StoreProductDatas;

        if(Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer
            || 1 == 1)
        {
            foreach (var item in productDatas)
            {
                
                item.Price = PSDKMgr.Instance.GetBilling().GetPriceInLocalCurrency(item.BundleId).ToString();
            }
        }
        else
        {
            // just for test
            yield return new WaitForSeconds(1.0f);
            foreach (var item in productDatas)
            {
                item.Price = "0.99";
            }
        }

        mProcessResult = ProcessResult.ProcessSucceed;
        GameMainController.SharedController.UpdateStoreProductItemPriceLabels();

        yield return new WaitForEndOfFrame();
        if (mProcessResult == ProcessResult.ProcessSucceed)
        {
            StoreKitUpdateProductItemDatas();
        }

        StopActivityIndicator();
    }

    public IEnumerator StoreKitPurchaseProduct(string pProductBundleIdentifier)
    {
        if (!mIsIAPSupported)
        {
            mProcessResult = ProcessResult.ProcessFailed;
        }

        else
        {
            StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

            mProcessResult = ProcessResult.None;
            mProcessResultInfo = string.Empty;
            if (Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.Android
                || 1 == 1)
            {
                mCurrentPurchaseItem = pProductBundleIdentifier;
                if (mCurrentPurchaseItem != null)
                {
                    PSDKMgr.Instance.GetBilling().PurchaseItem(pProductBundleIdentifier);
                }
                else
                {
                    mProcessResult = ProcessResult.ProcessFailed;
                }

            }
            while (mProcessResult == ProcessResult.None)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        StopActivityIndicator();

        if (mProcessResult == ProcessResult.ProcessSucceed)
        {
            GameSceneId scene_id = GameMainController.SharedController.CurSceneId;
            if (GameData.SharedData.mSceneName.ContainsKey(scene_id))
            {
                string scene_name = GameData.SharedData.mSceneName[scene_id];
                Dictionary<string, string> dic1 = new Dictionary<string, string>();
                dic1.Add("Scene_Name", scene_name);
                TallenorAdRewardController.SharedController.ActivitiesNumberCount("On_Purchase", dic1);

                Dictionary<string, string> dic2 = new Dictionary<string, string>();
                dic2.Add("Session_Number", GameData.SharedData.SessionNumber.ToString());
                TallenorAdRewardController.SharedController.ActivitiesNumberCount("On_Purchase", dic2);

                Dictionary<string, string> dic3 = new Dictionary<string, string>();
                dic3.Add("Game_Duration", GameData.SharedData.GameDuration.ToString());
                TallenorAdRewardController.SharedController.ActivitiesNumberCount("On_Purchase", dic3);
            }

            GameData.SharedData.PurchaseStoreProduct(pProductBundleIdentifier, true);
        }

        if (StoreKitShouldShowPrompt)
        {
            switch (mProcessResult)
            {
                case ProcessResult.ProcessSucceed:
                    {
                        yield return StartCoroutine(AlertViewShow(
                                          Localization.Get("txt_prompt_title_info"),
                                          Localization.Get("txt_prompt_info_store_purchase_succeed"),
                                          Localization.Get("txt_prompt_button_ok")));
                    }
                    break;

                case ProcessResult.ProcessFailed:
                    {
                        yield return StartCoroutine(AlertViewShow(
                                          Localization.Get("txt_prompt_title_info"),
                                          Localization.Get("txt_prompt_info_store_purchase_failed"),
                                          Localization.Get("txt_prompt_button_ok")));
                    }
                    break;

                case ProcessResult.ProcessCancelled:
                    {
                        yield return StartCoroutine(AlertViewShow(
                                          Localization.Get("txt_prompt_title_info"),
                                          Localization.Get("txt_prompt_info_store_purchase_cancelled"),
                                          Localization.Get("txt_prompt_button_ok")));
                    }
                    break;
            }
        }
        mCurrentPurchaseItem = null;
    }

    public bool StoreKitCanRestore
    {
        get { return false; } // unibill not support Restore
    }


    public IEnumerator StoreKitRestore()
    {
        if (!StoreKitCanRestore)
        {
            yield break;
        }

        StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;
        StopActivityIndicator();

        switch (mProcessResult)
        {
            case ProcessResult.ProcessSucceed:
                {
                    StoreKitRestoreSavedTransactions();

                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_store_restore_succeed"),
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;

            case ProcessResult.ProcessFailed:
                {
                    yield return StartCoroutine(AlertViewShow(
                                      Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_store_restore_failed") + "\n" + mProcessResultInfo,
                                      Localization.Get("txt_prompt_button_ok")));
                }
                break;
        }
    }

    private void StoreKitUpdateProductItemDatas()
    {
        int tUpdatedItemCount = 0;
        List<TallenorStoreProductItemData> productDatas = GameData.SharedData.StoreProductDatas;
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer
            || 1 == 1)
        {
            foreach (TallenorStoreProductItemData item in productDatas)
            {
                item.Price = PSDKMgr.Instance.GetBilling().GetLocalizedPriceString(item.BundleId);
                item.CurrencySymbol = string.Empty;
                tUpdatedItemCount++;
                Debug.Log(item.BundleId + " - " + item.CurrencySymbol + item.Price);
            }
        }
        else
        {
            foreach (TallenorStoreProductItemData item in productDatas)
            {

                item.Price = "0.99";

                tUpdatedItemCount++;
            }
        }

        if (tUpdatedItemCount >= productDatas.Count)
        {
            StoreProductInfoIsUpdated = true;
        }
    }

    private void StoreKitRestoreSavedTransactions()
    {
    }

    //===============================================================
    // WebView
    //===============================================================
    public void WebViewShowAppUrl(string pAppUrl, string pWebUrl)
    {
        if (TallenorPlatformSpecialSettings.CanOpenUrl(pAppUrl))
        {
            TallenorPlatformSpecialSettings.OpenUrl(pAppUrl, true);
        }
        else
        {
            TallenorPlatformSpecialSettings.OpenUrl(pWebUrl, false);
        }
    }

    public void WebViewShowContest()
    {
        TallenorPlatformSpecialSettings.OpenUrl(mAppContestLinkUrl, false);
    }

    public void WebViewShowFacebook()
    {
        WebViewShowAppUrl(mAppLikeFacebookAppUrl , mAppLikeFacebookWebUrl);
    }

    public void WebViewShowMoreGames()
    {
        TallenorPlatformSpecialSettings.OpenUrl(mAppMoreGamesLinkUrl, IsAppStoreUrlLinkForceOutSide);
    }

    //===============================================================
    // Local Notifications
    //===============================================================
    public void InitLocalNotifications(bool pCancelAllOldOnes)
    {
    }

    public void CleanLocalNotifications()
    {
    }

    public bool MapSceneAllowGesture
    {
        get { return false; }
    }

    public string appLinkUrl
    {
        get { return mAppLinkUrl; }
    }

    private static string mAppPublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

    public static string AppPublicKey
    {
        get { return GamePluginManager.mAppPublicKey; }
    }
}
