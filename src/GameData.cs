using UnityEngine;
using System.Collections.Generic;
using TallenorCommon.GlobalCommon;
using TallenorCommon.SceneManagement;

/// <summary>
/// The game's data: players, presets, groom, scenes, store products and the player's record. The
/// record is kept in PlayerPrefs; the start creates the shared instance from it.
/// </summary>
public class GameData
{
    static GameData mSharedData = null;

    public static GameData SharedData
    {
        get
        {
            if (mSharedData == null)
            {
                InitSharedData();
            }
            return mSharedData;
        }
    }

    /// <summary>
    /// Builds the shared data anew from the tables and the kept record.
    /// </summary>
    public static void InitSharedData()
    {
        mSharedData = new GameData();
        mSharedData.LoadRecord();
    }

    //===============================================================
    // Players
    //===============================================================
    private Dictionary<GamePlayerTypes, GamePlayerDataModel> mPlayerDatas;
    private GamePlayerTypes mCurrentPlayerType;

    /// <summary>
    /// Undefined until the player chooses a face; kept.
    /// </summary>
    public GamePlayerTypes CurrentPlayerType
    {
        get { return mCurrentPlayerType; }
        set
        {
            mCurrentPlayerType = value;
            PlayerPrefs.SetInt("CurrentPlayerType", (int)value);
        }
    }

    /// <summary>
    /// The data of a player type; Undefined and None give Face1's.
    /// </summary>
    public GamePlayerDataModel CurrentPlayerDatas(GamePlayerTypes pType)
    {
        GamePlayerDataModel tModel;
        if (mPlayerDatas.TryGetValue(pType, out tModel))
        {
            return tModel;
        }
        return mPlayerDatas[GamePlayerTypes.Face1];
    }

    /// <summary>
    /// Skin colours are stored in 0-255 steps; materials take 0-1.
    /// </summary>
    public Color ChangeColorToColor(Color pColor)
    {
        return new Color(pColor.r / 255f, pColor.g / 255f, pColor.b / 255f, 1f);
    }

    private static GamePlayerDataModel NewPlayer(string pName, Color pSkinColor, float[] pFace, string pDress, string pHair, string pShoes)
    {
        GamePlayerDataModel tModel = new GamePlayerDataModel();
        tModel.playerName = pName;
        tModel.skinColor = pSkinColor;
        tModel.lianda = pFace[0];
        tModel.lianxiao = pFace[1];
        tModel.yanshang = pFace[2];
        tModel.yanxia = pFace[3];
        tModel.yankuan = pFace[4];
        tModel.yanzhai = pFace[5];
        tModel.bizishang = pFace[6];
        tModel.bizixia = pFace[7];
        tModel.bizikuan = pFace[8];
        tModel.bizizhai = pFace[9];
        tModel.bizigao = pFace[10];
        tModel.bizidi = pFace[11];
        tModel.zuibahou = pFace[12];
        tModel.zuibabao = pFace[13];
        tModel.zuibakuan = pFace[14];
        tModel.zuibazhai = pFace[15];
        tModel.xiabachang = pFace[16];
        tModel.xiabaduan = pFace[17];
        tModel.designDresses = new Dictionary<string, string>();
        tModel.designDresses.Add("dress", pDress);
        tModel.designDresses.Add("hair", pHair);
        tModel.designDresses.Add("shoes", pShoes);
        return tModel;
    }

    //===============================================================
    // Face presets: per item, rows of [first channel, second channel]
    //===============================================================
    private static readonly float[][] mRolePresets = new float[][]
    {
        new float[] { 0f, 0f },
        new float[] { 60f, 0f },
        new float[] { 0f, 60f },
        new float[] { 30f, 0f },
        new float[] { 0f, 30f },
    };

    /// <summary>
    /// Row 0 of the returned table holds the pair of opposing values of preset pIndex; every item
    /// shares the same presets.
    /// </summary>
    public float[,] GetRoleValue(RoleItemTypes pType, int pIndex)
    {
        float[] tPreset = mRolePresets[pIndex];
        return new float[,] { { tPreset[0], tPreset[1] } };
    }

    //===============================================================
    // Groom
    //===============================================================
    private List<GroomData> mGroomDatas;

    public List<GroomData> GetGroomDatas()
    {
        return mGroomDatas;
    }

    /// <summary>
    /// Index of the groom the player dressed; kept.
    /// </summary>
    public int CurrentGroomDress
    {
        get { return PlayerPrefs.GetInt("CurrentGroomDress", 0); }
    }

    private static GroomData NewGroom(string pPrefab, Color pSkinColor)
    {
        GroomData tGroom = new GroomData();
        tGroom.groomPerfab = pPrefab;
        tGroom.groomSkinColor = pSkinColor;
        return tGroom;
    }

    //===============================================================
    // Characters and scenes
    //===============================================================
    public string CharacterRootBoneName = "Bip01";
    public string[] danceHideCategorys = { "veil" };
    public List<TallenorRoleAnimData> mCharacterDanceEntanceAnimDatas;
    public List<TallenorRoleAnimData> mCharacterDanceEntanceCycleAnimDatas;
    public TallenorRoleIdleAnimationPlayerData CharacterDancePoseAnimPlayerData;
    public Dictionary<GameSceneId, string> mSceneName;
    public Texture mMakeupTexture;

    /// <summary>
    /// "Audio/bg_cover_map", or "Audio/bg_" + the dance type's name in lower case.
    /// </summary>
    public string BgMusicResourceName(GameBgMusicType pType)
    {
        return pType == GameBgMusicType.CoverAndMap ? "Audio/bg_cover_map" : "Audio/bg_" + pType.ToString().ToLower();
    }

    //===============================================================
    // Store
    //===============================================================
    public List<TallenorStoreProductItemData> StoreProductDatas;
    private static readonly string[] mDressModelPacks = { "dressup", "makeup" };
    private List<string> mPurchasedBundleIds;

    public UserGroup Group { get; private set; }

    /// <summary>
    /// Gives the contents of the product with this bundle id and records the purchase; an unknown id
    /// gives nothing.
    /// </summary>
    public void PurchaseStoreProduct(string pBundleId, bool pIsPurchasedNew)
    {
        TallenorStoreProductItemData tProduct = StoreProductDatas.Find(tData => tData.BundleId == pBundleId);
        if (tProduct == null)
        {
            Debug.LogWarning("GameData->PurchaseStoreProduct: unknown product " + pBundleId);
            return;
        }
        tProduct.Obtain(pIsPurchasedNew);
        if (!mPurchasedBundleIds.Contains(pBundleId))
        {
            mPurchasedBundleIds.Add(pBundleId);
            PlayerPrefs.SetString("PurchasedBundleIds", string.Join(";", mPurchasedBundleIds.ToArray()));
        }
        SaveRecord();
    }

    public bool HasAnyStorePurchase()
    {
        return mPurchasedBundleIds.Count > 0;
    }

    public bool AdsIsRemoved { get; private set; }

    public void RemoveAds()
    {
        AdsIsRemoved = true;
        PlayerPrefs.SetInt("AdsIsRemoved", 1);
    }

    public bool IsSceneReleasedAllowEnter(GameSceneId pSceneId)
    {
        return PlayerPrefs.GetInt("SceneReleased_" + pSceneId, 0) == 1;
    }

    /// <summary>
    /// pIsReleased false locks the scenes again.
    /// </summary>
    public void ReleaseSceneAllowEnter(GameSceneId[] pSceneIds, bool pIsReleased)
    {
        foreach (GameSceneId tSceneId in pSceneIds)
        {
            PlayerPrefs.SetInt("SceneReleased_" + tSceneId, pIsReleased ? 1 : 0);
        }
    }

    //===============================================================
    // Invitations: each credit lets the player into a locked scene once
    //===============================================================
    public int InvitationRemainingTimes { get; private set; }
    public bool InvitationTimesLimitationIsReleased { get; private set; }

    /// <summary>
    /// Adds credits (a negative count uses them); the count never goes below 0.
    /// </summary>
    public void InvitationAddRemainingTimes(int pTimes)
    {
        InvitationRemainingTimes = Mathf.Max(0, InvitationRemainingTimes + pTimes);
        PlayerPrefs.SetInt("InvitationRemainingTimes", InvitationRemainingTimes);
    }

    /// <summary>
    /// Invitations stop being limited: entering needs no credit any more.
    /// </summary>
    public void InvitationReleaseRemainingTimesLimitation()
    {
        InvitationTimesLimitationIsReleased = true;
        PlayerPrefs.SetInt("InvitationTimesLimitationIsReleased", 1);
    }

    //===============================================================
    // Record
    //===============================================================
    public bool isFristOpenInvitation;
    public bool isFristShowTimeEndOpenMiniStore;
    public bool FirstFromDance;
    public bool FirstFromCover;
    public bool canShowRetausPopup;

    public int SessionNumber
    {
        get { return PlayerPrefs.GetInt("SessionNumber", 0); }
        set { PlayerPrefs.SetInt("SessionNumber", value); }
    }

    private float mSessionStartTime;

    /// <summary>
    /// Seconds played over all sessions: the kept time plus this session's time since it was kept.
    /// </summary>
    public float GameDuration
    {
        get { return PlayerPrefs.GetFloat("GameDuration", 0f) + Time.unscaledTime - mSessionStartTime; }
    }

    public void DanceSceneResult(bool pIsPassed)
    {
        PlayerPrefs.SetInt("DanceSceneResult", pIsPassed ? 1 : 0);
    }

    /// <summary>
    /// The next daily present is due a day from now.
    /// </summary>
    public void SetNextDailyPresentStartTime()
    {
        PlayerPrefs.SetString("NextDailyPresentStartTime", System.DateTime.Now.AddDays(1).ToString("o"));
    }

    /// <summary>
    /// The daily present is due on a first run and once its kept time has passed.
    /// </summary>
    public bool DailyPresentIsDue
    {
        get
        {
            string tTime = PlayerPrefs.GetString("NextDailyPresentStartTime", string.Empty);
            return tTime == string.Empty
                || System.DateTime.Parse(tTime, null, System.Globalization.DateTimeStyles.RoundtripKind) <= System.DateTime.Now;
        }
    }

    /// <summary>
    /// The scenes keep the record's flags in PlayerPrefs as they change them; this adds the time played
    /// and writes it out.
    /// </summary>
    public void SaveRecord()
    {
        PlayerPrefs.SetFloat("GameDuration", GameDuration);
        mSessionStartTime = Time.unscaledTime;
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Fills the tables and reads the record; a first run draws the user group at random and keeps it.
    /// </summary>
    private void LoadRecord()
    {
        mSessionStartTime = Time.unscaledTime;
        mPlayerDatas = new Dictionary<GamePlayerTypes, GamePlayerDataModel>();
        mPlayerDatas.Add(GamePlayerTypes.Face1, NewPlayer("Anna", new Color(255f, 224f, 196f), new float[] { 20, 0, 10, 0, 30, 0, 0, 10, 0, 20, 10, 0, 30, 0, 0, 10, 20, 0 }, "dress_001", "hair_001", "shoes_001"));
        mPlayerDatas.Add(GamePlayerTypes.Face2, NewPlayer("Bella", new Color(241f, 194f, 160f), new float[] { 0, 20, 0, 30, 0, 10, 20, 0, 10, 0, 0, 20, 0, 30, 10, 0, 0, 20 }, "dress_002", "hair_002", "shoes_002"));
        mPlayerDatas.Add(GamePlayerTypes.Face3, NewPlayer("Clara", new Color(198f, 134f, 96f), new float[] { 40, 0, 20, 0, 0, 40, 0, 30, 30, 0, 20, 0, 0, 40, 20, 0, 40, 0 }, "dress_003", "hair_003", "shoes_003"));
        mPlayerDatas.Add(GamePlayerTypes.Face4, NewPlayer("Daisy", new Color(141f, 85f, 54f), new float[] { 0, 40, 0, 20, 40, 0, 30, 0, 0, 30, 0, 40, 20, 0, 0, 30, 0, 40 }, "dress_004", "hair_004", "shoes_004"));

        mGroomDatas = new List<GroomData>();
        mGroomDatas.Add(NewGroom("groom_001", new Color(0.98f, 0.86f, 0.76f)));
        mGroomDatas.Add(NewGroom("groom_002", new Color(0.80f, 0.60f, 0.45f)));

        mCharacterDanceEntanceAnimDatas = new List<TallenorRoleAnimData>();
        mCharacterDanceEntanceCycleAnimDatas = new List<TallenorRoleAnimData>();
        for (int i = 1; i <= 3; i++)
        {
            mCharacterDanceEntanceAnimDatas.Add(new TallenorRoleAnimData("banniang_entrance_0" + i));
            mCharacterDanceEntanceCycleAnimDatas.Add(new TallenorRoleAnimData("banniang_cycle_0" + i));
        }
        CharacterDancePoseAnimPlayerData = new TallenorRoleIdleAnimationPlayerData("banniang_pose_01", "banniang_pose_02");

        mSceneName = new Dictionary<GameSceneId, string>();
        mSceneName.Add(GameSceneId.Cover, "Cover");
        mSceneName.Add(GameSceneId.Map, "Map");
        mSceneName.Add(GameSceneId.Spa, "Spa");
        mSceneName.Add(GameSceneId.MakeUp, "Makeup");
        mSceneName.Add(GameSceneId.DressUp, "Dressup");
        mSceneName.Add(GameSceneId.GroomDress, "GroomDress");
        mSceneName.Add(GameSceneId.Photo, "Photo");
        mSceneName.Add(GameSceneId.Dance, "Dance");
        mSceneName.Add(GameSceneId.Home, "Home");

        if (!PlayerPrefs.HasKey("UserGroup"))
        {
            PlayerPrefs.SetInt("UserGroup", Random.Range(0, 2));
        }
        Group = (UserGroup)PlayerPrefs.GetInt("UserGroup");

        GamePluginManager tPluginManager = GamePluginManager.ShareManager;
        GameSceneId[] tAllScenes = { GameSceneId.Spa, GameSceneId.MakeUp, GameSceneId.DressUp, GameSceneId.GroomDress, GameSceneId.Photo, GameSceneId.Dance, GameSceneId.Home };
        StoreProductDatas = new List<TallenorStoreProductItemData>();
        StoreProductDatas.Add(new TallenorStoreProductItemData(tPluginManager.StoreProductBundleIdentifier(GameStoreProductId.FullVersion),
            new GameStoreProductItemContentSceneLimitationData(tAllScenes),
            new GameStoreProductItemContentInvitationLimitationData(),
            new GameStoreProductItemContentDressModelPackData(mDressModelPacks),
            new GameStoreProductItemContentRemoveAdsData()));
        StoreProductDatas.Add(new TallenorStoreProductItemData(tPluginManager.StoreProductBundleIdentifier(GameStoreProductId.Spa),
            new GameStoreProductItemContentSceneLimitationData(GameSceneId.Spa)));
        StoreProductDatas.Add(new TallenorStoreProductItemData(tPluginManager.StoreProductBundleIdentifier(GameStoreProductId.Studio),
            new GameStoreProductItemContentSceneLimitationData(GameSceneId.Photo)));
        StoreProductDatas.Add(new TallenorStoreProductItemData(tPluginManager.StoreProductBundleIdentifier(GameStoreProductId.Party),
            new GameStoreProductItemContentSceneLimitationData(GameSceneId.Dance, GameSceneId.GroomDress)));
        StoreProductDatas.Add(new TallenorStoreProductItemData(tPluginManager.StoreProductBundleIdentifier(GameStoreProductId.Home),
            new GameStoreProductItemContentSceneLimitationData(GameSceneId.Home)));
        StoreProductDatas.Add(new TallenorStoreProductItemData(tPluginManager.StoreProductBundleIdentifier(GameStoreProductId.DressUpMakeUp),
            new GameStoreProductItemContentSceneLimitationData(GameSceneId.DressUp, GameSceneId.MakeUp),
            new GameStoreProductItemContentDressModelPackData(mDressModelPacks)));
        StoreProductDatas.Add(new TallenorStoreProductItemData(tPluginManager.StoreProductBundleIdentifierForUserGroup(GameStoreProductId.NoAds, Group, true),
            new GameStoreProductItemContentRemoveAdsData()));

        mPurchasedBundleIds = new List<string>(PlayerPrefs.GetString("PurchasedBundleIds", string.Empty).Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries));
        AdsIsRemoved = PlayerPrefs.GetInt("AdsIsRemoved", 0) == 1;
        InvitationRemainingTimes = PlayerPrefs.GetInt("InvitationRemainingTimes", 0);
        InvitationTimesLimitationIsReleased = PlayerPrefs.GetInt("InvitationTimesLimitationIsReleased", 0) == 1;
        mCurrentPlayerType = (GamePlayerTypes)PlayerPrefs.GetInt("CurrentPlayerType", (int)GamePlayerTypes.Undefined);
        isFristOpenInvitation = PlayerPrefs.GetInt("isFristOpenInvitation", 1) == 1;
        isFristShowTimeEndOpenMiniStore = PlayerPrefs.GetInt("isFristShowTimeEndOpenMiniStore", 1) == 1;
    }
}
