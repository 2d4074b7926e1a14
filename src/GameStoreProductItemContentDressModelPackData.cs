/*
 * Store content that unlocks dress model packs. It counts as obtained only when none of its packs
 * is locked. Obtaining it passes the whole pack list, with the purchase flag, to the dress asset
 * manager.
 */
using UnityEngine;
using TallenorPlay;
using TallenorCommon.GlobalCommon;
using TallenorCommon.DressOrganization;
using TallenorCommon.StoreKit;

public class GameStoreProductItemContentDressModelPackData : TallenorStoreProductItemContentBaseData
{
    private string[] mModelPacks;

    public GameStoreProductItemContentDressModelPackData(params string[] pModelPacks)
    {
        mModelPacks = pModelPacks;
    }

    public override bool IsObtained()
    {
        // A null or empty list has nothing locked, so it reports obtained.
        if(mModelPacks != null)
        {
            TallenorDressAssetManager lDressAssetManager = TallenorDressAssetManager.SharedManager;
            foreach(string lModelPack in mModelPacks)
            {
                if(lDressAssetManager.DressModelPackIsLocked(lModelPack) == true)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public override void Obtain(bool pIsPurchasedNew)
    {
        TallenorDressAssetManager.SharedManager.UnlockDressModelPack(mModelPacks, pIsPurchasedNew);
    }
}
