/*
 * Store content that lifts the invitation limit; both checking and granting it are delegated to
 * the shared game data.
 */
using UnityEngine;
using TallenorPlay;
using TallenorCommon.GlobalCommon;
using TallenorCommon.DressOrganization;
using TallenorCommon.StoreKit;

public class GameStoreProductItemContentInvitationLimitationData : TallenorStoreProductItemContentBaseData 
{
    public override bool IsObtained()
    {
        return GameData.SharedData.InvitationTimesLimitationIsReleased;
    }
    
    public override void Obtain(bool pIsPurchasedNew)
    {
        GameData.SharedData.InvitationReleaseRemainingTimesLimitation();
    }
}
