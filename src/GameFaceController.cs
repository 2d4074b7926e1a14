/*
 * Drives a character's face customization: a small state machine in Update loads the dress items
 * for the current player type, waits until they are ready, then applies stored skin color and
 * shape values to the face, eyelash and eyecolor meshes through their MegaMorph components.
 * Outside code starts a cycle by setting ChanceFaceType to UpDate, because nothing in the class
 * moves the state out of Idle by itself. Renderers are found among the dress controller's dressed
 * items by category, so the morph methods need body, face, eyelash and eyecolor items dressed. The
 * shared controller and data are re-read before each morph update instead of relying on the values
 * cached in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using TallenorCommon.DressOrganization;

public class GameFaceController : MonoBehaviour {

    /// <summary>
    /// Singleton slot, filled by the first instance that runs Awake; later instances remove their
    /// own component.
    /// </summary>
    static GameFaceController mSharedController = null;
    TallenorDressController mDressController;
    GameData mData;
    public enum PlayStatus
    {
        Idle = 0,
        UpDate,
        WaitLoadAssets,
    }
    /// <summary>
    /// Current step of the Update state machine; see ChanceFaceType.
    /// </summary>
    PlayStatus mPlayStatus = PlayStatus.Idle;
    /// <summary>
    /// Player type whose design dresses were last requested; when CurrentPlayerType differs from it
    /// in the UpDate step, a full dress load starts.
    /// </summary>
    GamePlayerTypes mFaceType;
    /// <summary>
    /// Exposes the state machine step, not a face type; setting it to UpDate is the only shown way
    /// to leave Idle and start a load-and-apply cycle.
    /// </summary>
    public PlayStatus ChanceFaceType {get{return mPlayStatus;} set{mPlayStatus = value;}}
    public static GameFaceController SharedController
    {
        get
        {
            return mSharedController;
        }

    }

    // Use this for initialization
    void Awake()
    {
        // Keeps a single controller across scene loads: if one is already registered, this
        // component is destroyed and returns before the slot is touched.
        if (GameFaceController.mSharedController != null)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this);
        GameFaceController.mSharedController = this;
    }

    void Start () {
        // Caches the shared dress controller and game data; later steps fetch them again, so a
        // singleton replaced after Start is still picked up.
        mDressController = TallenorDressController.SharedController;
        mData = GameData.SharedData;
    }
    
    // Update is called once per frame
    void Update () {
        // Idle does nothing, UpDate decides what to load, and WaitLoadAssets polls every frame
        // until the requested items are ready, then applies them and returns to Idle.
        switch (mPlayStatus)
        {
            case PlayStatus.Idle:
                break;

            case PlayStatus.UpDate:
                mDressController = TallenorDressController.SharedController;
                mData = GameData.SharedData;
                //NOTICE!!
                //the sharedData always get type item.andit will be 0 after init.
                //so we offset it temporary by updating
                GamePlayerTypes faceType = mData.CurrentPlayerType;
                // Undefined is treated as Face1, so a freshly initialised type still gets a face.
                if (faceType == GamePlayerTypes.Undefined)
                {
                    faceType = GamePlayerTypes.Face1;
                }
                //if change difference type.
                if (mFaceType != faceType )
                {
                    // The type is stored before loading, so the next UpDate with the same type
                    // skips the full dress load.
                    mFaceType = faceType;
					mDressController.PrepareDesignStyleItems (mData.CurrentPlayerDatas (faceType).designDresses);
					mPlayStatus = PlayStatus.WaitLoadAssets;
                }
                else if(HasHair006())
                {
                    // The type is the same as last time, but an object named for hair_006 is in
                    // the scene: only that hair item is requested again, and the cycle still goes
                    // through WaitLoadAssets and reapplies the face.
                    Dictionary<string, string> designDresses = new Dictionary<string, string>();
                    designDresses.Add("hair", "hair_006");

                    mDressController.PrepareDesignStyleItems (designDresses);
                    mPlayStatus = PlayStatus.WaitLoadAssets;
                }
                else
                {
                    // Nothing to load, so the morph values are not reapplied in this cycle.
                    mPlayStatus = PlayStatus.Idle;
                }
                break;

            case PlayStatus.WaitLoadAssets:
                // Items must be ready before anything is applied, because SetDesignMegaMorph finds
                // its renderers among the dressed items and would not find new ones otherwise.
                if (!mDressController.AllWillAddedStyleItemsIsReady)
                {
                    break;
                }
                // Commits the prepared items first, so the face values that follow land on the
                // meshes that were just dressed.
                mDressController.UpdateStyleItems(false,false,true);
                //update face...
                SetDesignMegaMorph(mData.CurrentPlayerDatas (mFaceType));
                mPlayStatus = PlayStatus.Idle;
                break;

            default:
                break;
        }//switch

    }

    /// <summary>
    /// Scans the dressed-item renderer map and returns the first non-null renderer whose item
    /// category equals categoryName, ignoring case. It returns null for a null or empty name or
    /// when nothing matches, so callers depend on that category being dressed.
    /// </summary>
    private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
    {
        if (string.IsNullOrEmpty(categoryName)) return null;

        foreach (KeyValuePair<string, SkinnedMeshRenderer> styleItem in mDressController.mDressedSytleItemLinkedRenderers)
        {
            SkinnedMeshRenderer styleItemMeshRenderer = styleItem.Value;
            if (styleItemMeshRenderer != null)
            {
                TallenorDressStyleCategoryItemData styleCategoryItemData = mDressController.GetDressStyleCategoryItemData(styleItemMeshRenderer.gameObject);
                if (styleCategoryItemData != null && styleCategoryItemData.StyleItemInfo.category.Equals(categoryName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return styleItemMeshRenderer;
                }
            }
        }

        return null;//by default
    }

    /// <summary>
    /// Applies a full saved face model: skin color on the body and face materials, eighteen face
    /// channels, and four values on both the eyelash and eyecolor meshes. When pTrans is given,
    /// each renderer is replaced by one found with GetComponentInChildren under a fixed-named child
    /// of pTrans, so a character outside the dress controller can take the same values; the
    /// dressed-item lookup still runs first.
    /// </summary>
    public void SetDesignMegaMorph(GamePlayerDataModel pSelectFaceModes,Transform pTrans = null)
    {
        mDressController = TallenorDressController.SharedController;
        mData = GameData.SharedData;

        //set the face item color
        SkinnedMeshRenderer bodySkeMeshRenderer = FindCurDressedStyleMeshRenderer("body");
        if (pTrans != null)
        {
            bodySkeMeshRenderer = pTrans.Find("character_body").GetComponentInChildren<SkinnedMeshRenderer>();
        }
        Color bodyNowColor = bodySkeMeshRenderer.material.color;

        SkinnedMeshRenderer faceSkeMeshRenderer = FindCurDressedStyleMeshRenderer("face");
        if (pTrans != null)
        {
            faceSkeMeshRenderer = pTrans.Find("character_face").GetComponentInChildren<SkinnedMeshRenderer>();
        }
        Color faceNowColor = faceSkeMeshRenderer.material.color;
        MegaMorph faceMegaMorph = faceSkeMeshRenderer.gameObject.GetComponent<MegaMorph>();

        SkinnedMeshRenderer eyeSkeMeshRenderer = FindCurDressedStyleMeshRenderer("eyelash");
        if (pTrans != null)
        {
            eyeSkeMeshRenderer = pTrans.Find("eyelash_01_eyelash").GetComponentInChildren<SkinnedMeshRenderer>();
        }
        MegaMorph eyeMegaMorph = eyeSkeMeshRenderer.gameObject.GetComponent<MegaMorph>();

        SkinnedMeshRenderer eyesColorSkeMeshRenderer = FindCurDressedStyleMeshRenderer("eyecolor");
        if (pTrans != null)
        {
            eyesColorSkeMeshRenderer = pTrans.Find("eyecolor_01_eyecolor").GetComponentInChildren<SkinnedMeshRenderer>();
        }
        MegaMorph eyesColorMegaMorph = eyesColorSkeMeshRenderer.gameObject.GetComponent<MegaMorph>();
        //set all shape
        bodySkeMeshRenderer.material.color = mData.ChangeColorToColor(pSelectFaceModes.skinColor);
        faceSkeMeshRenderer.material.color = mData.ChangeColorToColor(pSelectFaceModes.skinColor);

        //mega morph concentrate...
        //face mp0-17
        faceMegaMorph.SetPercent(0, pSelectFaceModes.lianda);
        // Channel order must match SetMegaMorph: for example, bizigao and bizidi sit on channels
        // 10 and 11, the same pair that BiZiGaoDi writes.
        faceMegaMorph.SetPercent(1, pSelectFaceModes.lianxiao);
        faceMegaMorph.SetPercent(2, pSelectFaceModes.yanshang);
        faceMegaMorph.SetPercent(3, pSelectFaceModes.yanxia);
        faceMegaMorph.SetPercent(4, pSelectFaceModes.yankuan);
        faceMegaMorph.SetPercent(5, pSelectFaceModes.yanzhai);
        faceMegaMorph.SetPercent(6, pSelectFaceModes.bizishang);
        faceMegaMorph.SetPercent(7, pSelectFaceModes.bizixia);
        faceMegaMorph.SetPercent(8, pSelectFaceModes.bizikuan);
        faceMegaMorph.SetPercent(9, pSelectFaceModes.bizizhai);
        faceMegaMorph.SetPercent(10, pSelectFaceModes.bizigao);
        faceMegaMorph.SetPercent(11, pSelectFaceModes.bizidi);
        faceMegaMorph.SetPercent(12, pSelectFaceModes.zuibahou);
        faceMegaMorph.SetPercent(13, pSelectFaceModes.zuibabao);
        faceMegaMorph.SetPercent(14, pSelectFaceModes.zuibakuan);
        faceMegaMorph.SetPercent(15, pSelectFaceModes.zuibazhai);
        faceMegaMorph.SetPercent(16, pSelectFaceModes.xiabachang);
        faceMegaMorph.SetPercent(17, pSelectFaceModes.xiabaduan);
        // The eyelash and eyecolor meshes take the four yan values on channels 0-3, which are face
        // channels 2-5 minus two, so these meshes follow the face's settings.
        eyeMegaMorph.SetPercent(0, pSelectFaceModes.yanshang);
        eyeMegaMorph.SetPercent(1, pSelectFaceModes.yanxia);
        eyeMegaMorph.SetPercent(2, pSelectFaceModes.yankuan);
        eyeMegaMorph.SetPercent(3, pSelectFaceModes.yanzhai);
        eyesColorMegaMorph.SetPercent(0, pSelectFaceModes.yanshang);
        eyesColorMegaMorph.SetPercent(1, pSelectFaceModes.yanxia);
        eyesColorMegaMorph.SetPercent(2, pSelectFaceModes.yankuan);
        eyesColorMegaMorph.SetPercent(3, pSelectFaceModes.yanzhai);
    }

    //change the megamorph
    public void SetTypeMegaMorph(RoleTypes pTypes,int pIndex)
    {
        // Expands a feature group into its item types, each looked up with the same pIndex; for
        // example, BiZi sets three channel pairs and Lian sets one. An unknown group only logs an
        // error.
        switch(pTypes)
        {
            case RoleTypes.BiZi:
                SetMegaMorph(RoleItemTypes.BiZiGaoDi,pIndex);
                SetMegaMorph(RoleItemTypes.BiZiKuanZhai,pIndex);
                SetMegaMorph(RoleItemTypes.BiZiShangXia,pIndex);
                break;
            case RoleTypes.Lian:
                SetMegaMorph(RoleItemTypes.LianDaXiao,pIndex);
                break;
            case RoleTypes.XiaBa:
                SetMegaMorph(RoleItemTypes.XiaBaChangDuan,pIndex);
                break;
            case RoleTypes.Yan:
                SetMegaMorph(RoleItemTypes.YanKuanZhai,pIndex);
                SetMegaMorph(RoleItemTypes.YanShangXia,pIndex);
                break;
            case RoleTypes.Zui:
                SetMegaMorph(RoleItemTypes.ZuiHouBao,pIndex);
                SetMegaMorph(RoleItemTypes.ZuiKuanZhai,pIndex);
                break;
            default:
                Debug.LogError("undifined");
                break;
        }
    }
    /// <summary>
    /// Looks up a preset for one item type and writes row 0, columns 0 and 1, onto a channel pair.
    /// All three renderers are resolved before the switch, so face, eyelash and eyecolor must be
    /// dressed even for types that change only the face.
    /// </summary>
    public void SetMegaMorph(RoleItemTypes pTypes,int pIndex)
    {
        mDressController = TallenorDressController.SharedController;
        mData = GameData.SharedData;
        // The returned array needs at least one row of two columns for the indices read below.
        float[,] tmpValue = mData.GetRoleValue(pTypes,pIndex);

        SkinnedMeshRenderer faceSkeMeshRenderer = FindCurDressedStyleMeshRenderer("face");
        MegaMorph faceMegaMorph = faceSkeMeshRenderer.gameObject.GetComponent<MegaMorph>();

        SkinnedMeshRenderer eyeSkeMeshRenderer = FindCurDressedStyleMeshRenderer("eyelash");
        MegaMorph eyeMegaMorph = eyeSkeMeshRenderer.gameObject.GetComponent<MegaMorph>();

        SkinnedMeshRenderer eyesColorSkeMeshRenderer = FindCurDressedStyleMeshRenderer("eyecolor");
        MegaMorph eyesColorMegaMorph = eyesColorSkeMeshRenderer.gameObject.GetComponent<MegaMorph>();

        switch(pTypes)
        {
            case RoleItemTypes.BiZiGaoDi:
                faceMegaMorph.SetPercent(10, tmpValue [0, 0]);
                faceMegaMorph.SetPercent(11, tmpValue [0, 1]);
                break;
            case RoleItemTypes.BiZiKuanZhai:
                faceMegaMorph.SetPercent(8, tmpValue [0, 0]);
                faceMegaMorph.SetPercent(9, tmpValue [0, 1]);
                break;
            case RoleItemTypes.BiZiShangXia:
                faceMegaMorph.SetPercent(6, tmpValue [0, 0]);
                faceMegaMorph.SetPercent(7, tmpValue [0, 1]);
                break;
            case RoleItemTypes.LianDaXiao:
                // Unlike the other cases, column 0 goes to the higher channel here: channel 1 gets
                // [0, 0] and channel 0 gets [0, 1].
                faceMegaMorph.SetPercent(1, tmpValue [0, 0]);
                faceMegaMorph.SetPercent(0, tmpValue [0, 1]);
                break;
            case RoleItemTypes.XiaBaChangDuan:
                faceMegaMorph.SetPercent(16, tmpValue [0, 0]);
                faceMegaMorph.SetPercent(17, tmpValue [0, 1]);
                break;
            case RoleItemTypes.YanKuanZhai:
            {
                // Eye cases match SetDesignMegaMorph: face channels 4-5 pair with eyelash and
                // eyecolor channels 2-3 here, and YanShangXia pairs face 2-3 with 0-1, so the
                // three meshes stay in step.
                faceMegaMorph.SetPercent(4, tmpValue [0, 0]);
                faceMegaMorph.SetPercent(5, tmpValue [0, 1]);
                eyeMegaMorph.SetPercent(2, tmpValue [0, 0]);
                eyeMegaMorph.SetPercent(3, tmpValue [0, 1]);
                eyesColorMegaMorph.SetPercent(2, tmpValue [0, 0]);
                eyesColorMegaMorph.SetPercent(3, tmpValue [0, 1]);
                break;
            }
            case RoleItemTypes.YanShangXia:
            {
                faceMegaMorph.SetPercent(2, tmpValue [0, 0]);
                faceMegaMorph.SetPercent(3, tmpValue [0, 1]);
                eyeMegaMorph.SetPercent(0, tmpValue [0, 0]);
                eyeMegaMorph.SetPercent(1, tmpValue [0, 1]);
                eyesColorMegaMorph.SetPercent(0, tmpValue [0, 0]);
                eyesColorMegaMorph.SetPercent(1, tmpValue [0, 1]);
                break;
            }
            case RoleItemTypes.ZuiHouBao:
                faceMegaMorph.SetPercent(12, tmpValue [0, 0]);
                faceMegaMorph.SetPercent(13, tmpValue [0, 1]);
                break;
            case RoleItemTypes.ZuiKuanZhai:
                faceMegaMorph.SetPercent(14, tmpValue [0, 0]);
                faceMegaMorph.SetPercent(15, tmpValue [0, 1]);
                break;
            default:
                Debug.LogError("undifined");
                break;
        }//switch end
    }

    /// <summary>
    /// Looks for an active scene object with exactly this name; GameObject.Find skips inactive
    /// objects, so a hidden one counts as absent.
    /// </summary>
    bool HasHair006()
    {
        if(GameObject.Find("asset_hair_001_item_006") != null)
        {
            return true;
        }
        return false;
    }
}
