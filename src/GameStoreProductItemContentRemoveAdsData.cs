/*
 * Store content for removing ads; it reads and sets that state on the shared game data.
 */
using UnityEngine;
using TallenorPlay;
using TallenorCommon.GlobalCommon;
using TallenorCommon.DressOrganization;
using TallenorCommon.StoreKit;

public class GameStoreProductItemContentRemoveAdsData : TallenorStoreProductItemContentBaseData 
{
    public override bool IsObtained()
    {
        return GameData.SharedData.AdsIsRemoved;
    }
    
    public override void Obtain(bool pIsPurchasedNew)
    {
        GameData.SharedData.RemoveAds();
    }
}
