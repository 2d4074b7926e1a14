/*
 * Keeps one persistent painter that turns screen points into paint on a skinned mesh's texture.
 * SetMakeupTarget must run first: it restores or saves the target's texture in GameData, adds a
 * MeshCollider for hit tests and creates the paint kit the other methods drive. SetMakeupData
 * loads one step's layer, brush, mask and pattern into that kit. ProcessMakeupUpdate then raycasts
 * each point against the collider and paints at the hit UV. Clean removes the collider and drops
 * the kit and target.
 */
using UnityEngine;
using TallenorCommon.MakeupSalon;

public class GameMakeupController : MonoBehaviour
{
    public static GameMakeupController SharedController
    {
        get
        {
            return mSharedController;
        }
    }

    void Awake()
    {
        // A second instance removes only this component, leaving the first as SharedController.
        if (mSharedController != null)
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this);

        mSharedController = this;
    }

    // Use this for initialization
    void Start()
    {
        mData = GameData.SharedData;
    }

    // Update is called once per frame
    void Update()
    {

    }



    /// <summary>
    /// Expects an earlier SetMakeupTarget, since it clears and destroys the collider that call
    /// added.
    /// </summary>
    public void Clean()
    {
        mMakeupKit = null;
        CleanAssets();

        mMeshCollider.sharedMesh = null;

        Destroy(mMeshCollider);
        mMeshCollider = null;
        mMakeupTarget = null;
    }

    public void CleanAssets()
    {
    }

    // 必需先設定化妝目標的mesh
    public void SetMakeupTarget(Transform pTarget)
    {
        if (pTarget == null)
        {
            return;
        }

        mMakeupTarget = pTarget;

        SkinnedMeshRenderer renderer = mMakeupTarget.GetComponent<SkinnedMeshRenderer>();

        // The first target saves its current texture in GameData, and later targets get that saved
        // texture applied, so painted results carry over.
        if (mData.mMakeupTexture == null)
        {
            mData.mMakeupTexture = new Texture();
            mData.mMakeupTexture = renderer.material.mainTexture;
        }
        else
        {
            renderer.material.mainTexture = mData.mMakeupTexture;
        }

        mMeshCollider = mMakeupTarget.gameObject.AddComponent<MeshCollider>();

        mMeshCollider.sharedMesh = mMakeupTarget.GetComponent<SkinnedMeshRenderer>().sharedMesh;

        mMakeupKit = new TallenorMakeupPaintKit(mMakeupTarget.gameObject);

        mCurrMakeupStepData = new MakeupStepData();
    }

    public void ClearMakeupData()
    {
        CleanAssets();

        mCurrMakeupStepData = null;
    }

    public void SetMakeupData(MakeupStepData pData)
    {
        ClearMakeupData();

        mCurrMakeupStepData = pData;

        mMakeupKit.SetCurrentCanvasLayer(mCurrMakeupStepData.layerId);
        mMakeupKit.CurrentBrush = new TallenorMakeupBrush(mCurrMakeupStepData.brushMask);
        // A mask width of 63 gives (63 + 1) / 2 / 4 = 8.
        mMakeupKit.CurrentBrush.Size = (mMakeupKit.CurrentBrush.MaskWidth + 1) / 2 / 4;   // 除以4是為了縮小一點，android上會有問題

        mMakeupKit.CurrentPaintMask = new TallenorMakeupMask(mCurrMakeupStepData.canvasMask);
        mMakeupKit.CurrentPattern = new TallenorMakeupPattern
                                        (
                                            mCurrMakeupStepData.patternMask,
                                            mCurrMakeupStepData.patternFillMode
                                        );
    }

    public void UpdateBrushSize(float pSize)
    {
        mMakeupKit.CurrentBrush.Size = pSize;
    }

    public TallenorMakeupPaintKit MakeupKit
    {
        get
        {
            return mMakeupKit;
        }
    }

    public void ProcessMakeupStart()
    {
    }

    public void ProcessMakeupUpdate(Vector3 pPropPoint)
    {
        if (mCurrMakeupStepData == null)
        {
            return;
        }

        // Only the target's own collider is tested, and because it is a MeshCollider,
        // hitInfo.textureCoord gives the UV to paint. A miss ends the current stroke.
        Ray screenRay = Camera.main.ScreenPointToRay(pPropPoint);

        MeshCollider targetCollider = mMakeupTarget.GetComponent<MeshCollider>();

        RaycastHit hitInfo;
        if (targetCollider.Raycast(screenRay, out hitInfo, Mathf.Infinity))
        {
            mMakeupKit.Paint(hitInfo.textureCoord);
        }
        else
        {
            mMakeupKit.PaintEnd();
        }
    }

    public void ProcessMakeupEnd()
    {
        mMakeupKit.PaintEnd();
    }

    public void ResetCurrentStepType()
    {
        mMakeupKit.ResetCurrentLayer();
    }

    public void SetCurrentCanvasLayerId(int pId)
    {
        mMakeupKit.SetCurrentCanvasLayer(pId);
    }

    public void ResetAll()
    {
        mMakeupKit.Reset();
    }

    TallenorMakeupPaintKit mMakeupKit;
    MakeupStepData mCurrMakeupStepData;
    Transform mMakeupTarget;
    MeshCollider mMeshCollider;
    GameData mData;

    static GameMakeupController mSharedController = null;
}
