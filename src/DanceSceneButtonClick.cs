/*
 * Single tap target in the dance scene. Init hooks up the press handler and SetButtonPosition
 * places the button. A press grades the hit from the current scale of the ClickEffects child,
 * reports the grade through sendOnceScore, shows the matching label and particles, and destroys
 * the object one second later. onButtonShowEnd covers a button nobody pressed: it reports a zero
 * and removes the button.
 */
using UnityEngine;
using System.Collections;
using TallenorCommon.EmbeddedAdvertising;

public class DanceSceneButtonClick : DanceSceneButton
{
	/// <summary>
	/// Set when a press is graded or when onButtonShowEnd records a miss; both paths check it
	/// before scoring.
	/// </summary>
	private bool isClicked;
	
	public GameObject mScorePerfect;
	public GameObject mScoreGood;
	public GameObject mScoreCool;
	public GameObject mScoreMiss;	
	
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

	public void Init()
	{ 
		UIEventListener.Get(this.gameObject).onPress = OnButtonPress;	
	}	
	
	
	public void SetButtonPosition(TallenorDanceOneButtonClickData pButtonData, bool canClick)
	{
		transform.localPosition = new Vector3( pButtonData.ButtonPosX ,pButtonData.ButtonPosY ,transform.localPosition.z);
		
		mIsCanClick = canClick;
		if(!mIsCanClick)
		{
			// A zero-size collider receives no presses, so an unclickable button is only shown.
			gameObject.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
			
			this.GetComponent<UISprite>().spriteName = "click_btn/miss_btn";
		}		
	}
	
	
	private void onButtonShowEnd()
	{
		if(!mIsCanClick)
		{
			mOnceScore = 0;
			
			sendOnceScore(mOnceScore);
			
			Destroy(this.gameObject);
		}
		else
		{
			if(!isClicked)
			{
				isClicked = true;
				
				mOnceScore = 0;
				
				sendOnceScore(mOnceScore);
				
				gameObject.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
				
				StartCoroutine( ShowMissEffect() );				
			}			
		}
	}
	
	
	
	IEnumerator ShowMissEffect()
	{
		UISprite[] tSprites = transform.GetComponentsInChildren<UISprite>();
		foreach(UISprite tUISprite in tSprites)
		{
			// Blanking every child sprite hides the button art while the miss label animates.
			tUISprite.spriteName = "";
		}

		mScoreMiss.SetActive(true);		
		mScoreMiss.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");		
		yield return new WaitForSeconds(1f);
		Destroy(gameObject);
	}
	
	private void OnButtonPress(GameObject pObj, bool pPressed)
	{
		if(!mIsCanClick)
			return;
		
		if(pObj != gameObject || !pPressed)
			return;
		
		if(isClicked)
			return;
		
		gameObject.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);
		//UI - Sprite Button - Dance - Click - ClickEffects
		GameObject tmpEffectObj = transform.Find("ClickEffects").gameObject;
		// The score peaks at middle scales. A scale of 1 or more scores 1, 0.7 up to 1 scores 2,
		// above 0.3 and under 0.7 scores 3, 0.2 to 0.3 scores 2, 0 up to 0.2 scores 1, and a
		// negative scale scores 0. For example, 0.5 gives 3 and shows Perfect.
		if(tmpEffectObj.transform.localScale.x >= 1f )	{
			mOnceScore = 1;
		}
		else if(tmpEffectObj.transform.localScale.x >= 0.7f )	{
			mOnceScore = 2;
		} 
		else if(tmpEffectObj.transform.localScale.x > 0.3f )	{
			mOnceScore = 3;
		}
		else if(tmpEffectObj.transform.localScale.x >= 0.2f )	{
			mOnceScore = 2;
		}
		else if(tmpEffectObj.transform.localScale.x >= 0f )	{
			mOnceScore = 1;
		}
		else {
			mOnceScore = 0;
		}
		
		sendOnceScore(mOnceScore);
		
		StartCoroutine( ShowClickEffects() );
	}
	
	
	IEnumerator ShowClickEffects()
	{
		isClicked = true;
		UISprite[] tSprites = transform.GetComponentsInChildren<UISprite>();
		foreach(UISprite tUISprite in tSprites)
		{
			tUISprite.spriteName = "";
		}
		
		// Score 3 shows Perfect, 2 shows Cool, 1 shows Good, and anything else shows Miss.
		if(mOnceScore == 3) 	{
			mScorePerfect.SetActive(true);
			mScorePerfect.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
		}
		else if(mOnceScore == 2) {
			mScoreCool.SetActive(true);
			mScoreCool.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
		}
		else if(mOnceScore == 1) {
			mScoreGood.SetActive(true);
			mScoreGood.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
		}
		else {
			mScoreMiss.SetActive(true);
			mScoreMiss.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
		}
		
		ParticleSystem[] tParticles = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem tParticle in tParticles)
		{
			tParticle.Play();
		}
		
		yield return new WaitForSeconds(1f);
		
		isClicked = false;
		Destroy(gameObject);
	}
	

}
