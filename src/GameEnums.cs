/// <summary>
/// Every scene of the game. The store contents and the scene manager both use these ids.
/// </summary>
public enum GameSceneId
{
    None = 0,
    Cover,
    Map,
    Spa,
    MakeUp,
    DressUp,
    GroomDress,
    Photo,
    Dance,
    Home,
}

/// <summary>
/// Scenes that give a part of the bride's score.
/// </summary>
public enum GameSceneNames
{
    None = 0,
    SPA,
    MakeUp,
    DressUp,
}

public enum GameButtonId
{
    None = 0,
    Common_Map,
    Dance_Photo,
    Dance_Start,
    Dance_TryAgain,
    Dance_Pause,
    Dance_Continue,
    Dance_Map,
    Dance_Beginner,
    Dance_Master,
    Dance_Tutorial_Close,
    Invitation_Close,
    Invitation_Makeup,
    Invitation_Dressup,
    Invitation_Photo,
    Invitation_SPA,
    Invitation_Stage,
    Invitation_Home,
    Store_Mini_Buy,
    Store_Mini_BuySucceed,
}

/// <summary>
/// Undefined is the type before the player chose a face; Face1..Face4 are the selectable faces.
/// </summary>
public enum GamePlayerTypes
{
    None = 0,
    Undefined,
    Face1,
    Face2,
    Face3,
    Face4,
}

/// <summary>
/// Face parts that the face-choosing screens change.
/// </summary>
public enum RoleTypes
{
    Lian = 0,
    Yan,
    BiZi,
    Zui,
    XiaBa,
}

/// <summary>
/// One pair of opposing morph channels each; GameData holds the presets per item.
/// </summary>
public enum RoleItemTypes
{
    LianDaXiao = 0,
    YanShangXia,
    YanKuanZhai,
    BiZiShangXia,
    BiZiKuanZhai,
    BiZiGaoDi,
    ZuiHouBao,
    ZuiKuanZhai,
    XiaBaChangDuan,
}

public enum UserGroup
{
    A = 0,
    B,
}

/// <summary>
/// In the order of the plugin manager's product id table.
/// </summary>
public enum GameStoreProductId
{
    FullVersion = 0,
    Spa,
    Studio,
    Party,
    Home,
    DressUpMakeUp,
    NoAds,
}

public enum GameLanguage
{
    English = 0,
    ChineseSimplified,
    ChineseTraditional,
    Japanese,
    Korean,
    Russia,
}

public enum GameBgMusicType
{
    CoverAndMap = 0,
    Dance_Entrance,
    Dance_Select,
    Dance_Music,
    Dance_Finished,
}

public enum PopupMessageTypes
{
    None = 0,
    Invitation,
}

public enum PopupMessagePriority
{
    Default = 0,
}

public enum OperateMode
{
    none = 0,
    add,
    update,
    delete,
}

public enum AtlasType
{
    None = 0,
    Ui,
    Prop,
}

public enum GameSceneLockMaskType
{
    None = 0,
    ShowMiniStoreFirst,
}
