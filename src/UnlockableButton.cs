/*
 * Decides whether an item button shows a lock overlay or a get-free overlay, based on the shared
 * user group, store purchases and rewarded-ad readiness. Awake sets the first state, Start refines
 * it for group B with network and ad checks, and UpdateLockFlag turns the state into overlay
 * visibility. Showing the get-free overlay, and calling ShowRV, count an analytics event named
 * after the current scene and itemId.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnlockableButton : MonoBehaviour {
	public UISprite lockTarget;
	public UISprite getFreeTarget;
	public string itemId;
	public bool SkipStart = false;
	bool mIsLocked = false;
	bool mShowGetFree = false;
	GameUnlockItemController unlockController;
	public GameObject unlockEffectPrefab;
	
	// Use this for initialization
	void Awake () {
		// Groups other than B start unlocked with both overlays hidden; Start leaves them as they
		// are.
		if(GameData.SharedData.Group != UserGroup.B) {
			// 使用者為 A 組使用者
			mIsLocked = false;
			
			if(lockTarget != null) {
				lockTarget.gameObject.SetActive(false);
			} // end if
			
			if(getFreeTarget != null) {
				getFreeTarget.gameObject.SetActive(false);
			}//end if
		} else {
			if(GameData.SharedData.HasAnyStorePurchase()) {
				mIsLocked = false;
				mShowGetFree = false;			
			} else {
				// Locked group B buttons need an unlock controller. One is added, with
				// unlockEffectPrefab, only if the object lacks one.
				unlockController = GetComponent<GameUnlockItemController>();
				if(unlockController == null) {
					unlockController = gameObject.AddComponent<GameUnlockItemController>();
					unlockController.unlockEffectObjectPrefab = unlockEffectPrefab;
				}
				
				mIsLocked = true;
				mShowGetFree = true;
			}
		}
		
		
	}
	
	// Use this for initialization
	void Start () {
		if(GameData.SharedData.Group == UserGroup.B) {
			
			if(GameData.SharedData.HasAnyStorePurchase()) {
				mIsLocked = false;
				UpdateLockFlag();
				return;
			} // end if
			
			// With SkipStart, the lock state from Awake stands and the overlays are not refreshed
			// here.
			if (SkipStart)
				return;
			
			// This flag is true when there is no connection, so get-free shows only when the
			// network is reachable and an ad is ready.
			bool isNetworkReachable = Application.internetReachability == NetworkReachability.NotReachable;
			bool isAdReady = TallenorAdRewardController.SharedController.IsAdReady();
			
			mIsLocked = true;
			mShowGetFree = (!isNetworkReachable && isAdReady);
			
			
			UpdateLockFlag();
		} // enw if
	}
	
	public GameUnlockItemController GetController() {
		return unlockController;
	}
	
	public bool Locked {
		get { return false;}
		// Setting Locked to either value unlocks the button and hides both overlays.
		set {
			mIsLocked = false;
			UpdateLockFlag();
		}
	}
	
	public bool IsGetFreeShowed {
		get { return false; }
		set { mShowGetFree = false; }
	}
	
	
	public void UpdateLockFlag()
	{
		if(mIsLocked) {
			// 避免忘了打開卡通鈕,故過一次檢查
			if(GameData.SharedData.Group != UserGroup.B) {
				// Outside group B, a locked button takes get-free from ad readiness alone, with no
				// network check.
				mShowGetFree = TallenorAdRewardController.SharedController.IsAdReady();
			}
			
			if(mShowGetFree) {
				// 鎖住物件,而且 開啟 FreeTarget
				if(lockTarget != null) {
					lockTarget.gameObject.SetActive(false);
				}
				
				if( getFreeTarget != null) {
					getFreeTarget.gameObject.SetActive(true);
				}
				
				// 加入可以使用 影片廣告 時候記錄(不管有沒有鎖住)
				PSDKRewardedVideosAvailableImpression();
				
			} else {
				// 鎖住物件,而且打開LockTarget
				if(lockTarget != null)  {
					lockTarget.gameObject.SetActive(true);
				}
				
				if( getFreeTarget != null) {
					getFreeTarget.gameObject.SetActive(false);
				}
			}
		} else {
			//沒有鎖住物件時候, 關閉 所有目標物件
			mShowGetFree = false;

			if(lockTarget != null)  {
				lockTarget.gameObject.SetActive(false);
			}
			
			if( getFreeTarget != null) {
				getFreeTarget.gameObject.SetActive(false);
			}
		}
	}
	
	public void ShowRV()
	{
		// ShowRV only counts the video-clicked event.
		PSDKRewardedVideosVideoClicked();
	}
	
	// TallenorAdEventController 使用參數
	// #1 "Video_Available_Impression" : "Scene_Item"
	private void PSDKRewardedVideosAvailableImpression()  {
		string sceneName = string.Empty;
		GameSceneId tGameSceneId = GameMainController.SharedController.CurSceneId;
		if(GameData.SharedData.mSceneName.ContainsKey(tGameSceneId))
			sceneName = GameData.SharedData.mSceneName[tGameSceneId];
		string itemName = string.Empty;
		if(!string.IsNullOrEmpty(itemId))
			itemName = itemId;
		// Nothing is counted unless both the scene name and itemId are known. For a scene named
		// Salon and item lip01, the value is Salon_lip01.
		if(!string.IsNullOrEmpty(sceneName) && !string.IsNullOrEmpty(itemName)) {
			
			string recordEvent = sceneName + "_" + itemName;
			
			Dictionary<string, string> tData = new Dictionary<string, string>();
			tData.Add ("Video_Available_Impression", recordEvent);
			
			TallenorAdRewardController.SharedController.ActivitiesNumberCount("Rewarded_Videos", tData);
		}
	}
	
	// TallenorAdEventController 使用參數
	// #2 "Video_Clicked" : "Scene_Item"
	void PSDKRewardedVideosVideoClicked() {
		string sceneName = string.Empty;
		GameSceneId tGameSceneId = GameMainController.SharedController.CurSceneId;
		if(GameData.SharedData.mSceneName.ContainsKey(tGameSceneId))
			sceneName = GameData.SharedData.mSceneName[tGameSceneId];
		string itemName = string.Empty;
		if(!string.IsNullOrEmpty(itemId))
			itemName = itemId;
		// Uses the same naming rule as the impression event and is counted under the same
		// Rewarded_Videos category, with the Video_Clicked key.
		if(!string.IsNullOrEmpty(sceneName) && !string.IsNullOrEmpty(itemName)) {
			
			string recordEvent = sceneName + "_" + itemName;
			
			Dictionary<string, string> tData = new Dictionary<string, string>();
			tData.Add ("Video_Clicked", recordEvent);
			
			TallenorAdRewardController.SharedController.ActivitiesNumberCount("Rewarded_Videos", tData);
		}
		
	}
	
}
