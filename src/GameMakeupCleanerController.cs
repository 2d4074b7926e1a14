/*
 * Forwards NGUI press events on its object through the OnPress event and shows selectSprite when a
 * press is released. ResetSelectStatus hides the sprite again.
 */
using UnityEngine;
/// <summary>
/// Game makeup cleaner controller.
/// </summary>
public class GameMakeupCleanerController : MonoBehaviour {

	public event System.Action<GameObject, bool>  OnPress;
	
	public GameObject  selectSprite ;
	// Use this for initialization
	void Start () {
		UIEventListener.Get(gameObject).onPress = OnSelfPressed;
	}
	
	void  OnSelfPressed(GameObject pObj , bool pIsPress){
		if(!pIsPress){
			selectSprite.SetActive(true);
		}
		if(OnPress!=null){
			OnPress(pObj , pIsPress);
		}
	}
	
	
	
	public  void   ResetSelectStatus(){
		selectSprite.SetActive(false);
	}




}
