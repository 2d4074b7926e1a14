/*
 * Switches a UITexture's picture and position to match the current player type. Each frame, Update
 * compares the type in GameData with the last one seen. On a change it takes the first
 * gBridePhotos entry of that type, makes the texture pixel perfect and moves to the stored
 * position.
 */
using UnityEngine;

[System.Serializable]
public class DanceBrideTypetoPhoto {
	public GamePlayerTypes	gType;
	public Texture	gTex ;
	public	Vector3	gPos ;
}

public class DanceScorePanelSelectBride :	MonoBehaviour {
	
	public DanceBrideTypetoPhoto[] gBridePhotos;
	public GameData mData;
	
	private GamePlayerTypes	mCurrPlayer;
	
	private UITexture	mUITex;
	
	void Start ()
	{
		mData = GameData.SharedData;
		
		// Starting at None forces the first Update to look up a photo, unless the current type is
		// also None.
		mCurrPlayer = GamePlayerTypes.None;
		mUITex = transform.GetComponent<UITexture>();
	}
	
	void Update ()
	{
		if(mCurrPlayer!= mData.CurrentPlayerType) {
			mCurrPlayer = mData.CurrentPlayerType;
			
			for(int i= 0 ; i < gBridePhotos.Length ; ++i ) {
				if( gBridePhotos[i].gType == mCurrPlayer ){
					mUITex.mainTexture 		= gBridePhotos[i].gTex;
					mUITex.MakePixelPerfect();
					transform.localPosition	= gBridePhotos[i].gPos;
					break;
				}
			}
		}
	}
}
