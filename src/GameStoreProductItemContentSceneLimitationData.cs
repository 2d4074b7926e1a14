/*
 * Store content that lets the player enter given scenes. It counts as obtained only when every
 * listed scene is released for entry, and obtaining it releases them all in one call.
 */
using UnityEngine;
using TallenorPlay;
using TallenorCommon.GlobalCommon;
using TallenorCommon.DressOrganization;
using TallenorCommon.StoreKit;

public class GameStoreProductItemContentSceneLimitationData : TallenorStoreProductItemContentBaseData 
{
    private GameSceneId[] mSceneIds;
    
    public GameStoreProductItemContentSceneLimitationData(params GameSceneId[] sceneIds)
    {
        mSceneIds = sceneIds;
    }
    
    public override bool IsObtained()
    {
        // A null or empty list reports obtained.
        if(mSceneIds != null)
        {
            foreach(GameSceneId lSceneId in mSceneIds)
            {
                if(GameData.SharedData.IsSceneReleasedAllowEnter(lSceneId) == false)
                {
                    return false;
                }
            }
        }
        return true;
    }
    
    public override void Obtain(bool pIsPurchasedNew)
    {
        GameData.SharedData.ReleaseSceneAllowEnter(mSceneIds, true);
    }
}
