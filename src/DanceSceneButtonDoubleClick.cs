/*
 * Paired tap target: two sub-buttons joined by a stretched flash bar. Each sub-button is graded on
 * its own from its ClickEffects scale and reports its own score through sendOnceScore. init must
 * run before setButtonPosition, because it looks up the children and the flash width that
 * positioning uses. For each button, isButtonNClicked marks a press whose one-second effect is
 * playing and buttonNClicked marks a finished one. The object is destroyed once both are finished,
 * or one second after onButtonShowEnd scores the unpressed buttons as misses.
 */
using UnityEngine;
using System.Collections;
using TallenorCommon.EmbeddedAdvertising;

public class DanceSceneButtonDoubleClick : DanceSceneButton
{
	GameObject mDanceButton1;
	GameObject mDanceButton2;
	
	/// <summary>
	/// Holds the most recently pressed sub-button. Both effect coroutines share it and read it
	/// again after their one-second wait.
	/// </summary>
	GameObject mCurClickButton;
	
	GameObject mFlash;
	
	float mFlashWidth;
	
	bool mDanceButton1Pressed;
	
	bool mDanceButton2Pressed;
	
	GameObject mBtnScoreObj;
	
	bool isButton1Clicked, isButton2Clicked;
	bool button1Clicked, button2Clicked;
	
	
	/// <summary>
	/// Set by onButtonShowEnd when both buttons were already pressed; it blocks any later press.
	/// </summary>
	bool mDanceEffectOver;
	
	/// <summary>
	/// Each score array is indexed 0 for the first sub-button and 1 for the second.
	/// </summary>
	public GameObject[] mScorePerfect;
	public GameObject[] mScoreGood;
	public GameObject[] mScoreCool;
	public GameObject[] mScoreMiss;
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

	public void init()
	{
		mDanceButton1 = transform.Find("UI - Sprite Button - Dance - DoubleClick1").gameObject;
		mDanceButton2 = transform.Find("UI - Sprite Button - Dance - DoubleClick2").gameObject;
		
		mFlash = transform.Find("Obj - flash").gameObject;
		// The texture width in local units, used to scale the flash bar to the distance between
		// the two buttons.
		mFlashWidth = mFlash.GetComponentInChildren<UITexture>().width;
		
		UIEventListener.Get(mDanceButton1).onPress = onButton1Press;
		UIEventListener.Get(mDanceButton2).onPress = onButton2Press;
	}
	
	public void setButtonPosition(TallenorDanceTwoButtonClickData pButtonData, bool canClick)
	{
		Vector3 tmpPos = new Vector3( pButtonData.Button1PosX , pButtonData.Button1PosY , mDanceButton1.transform.localPosition.z);
		mDanceButton1.transform.localPosition = tmpPos;
		
		tmpPos = new Vector3( pButtonData.Button2PosX , pButtonData.Button2PosY , mDanceButton2.transform.localPosition.z);
		mDanceButton2.transform.localPosition = tmpPos;
		
		Vector2 tmplocalPos1 = new Vector2(mDanceButton1.transform.localPosition.x, mDanceButton1.transform.localPosition.y);
		Vector2 tmplocalPos2 = new Vector2(mDanceButton2.transform.localPosition.x, mDanceButton2.transform.localPosition.y);
		
		// The distance, angle and midpoint of the two buttons set up the bar. For buttons at (0,0)
		// and (100,100), the distance is about 141.4 and the angle is atan(1) times 57.29578
		// degrees per radian, which is 45. The bar then sits at (50,50) with an x scale of 141.4
		// divided by the texture width.
		float tDistance = Mathf.Sqrt(Mathf.Abs(tmplocalPos1.x - tmplocalPos2.x)*Mathf.Abs(tmplocalPos1.x - tmplocalPos2.x)+Mathf.Abs(tmplocalPos1.y - tmplocalPos2.y)*Mathf.Abs(tmplocalPos1.y - tmplocalPos2.y));
		// Atan only returns angles from -90 to 90 degrees, which is enough for a bar that is
		// symmetric about its midpoint. When the x values are equal and the y values differ, the
		// division gives infinity, and Atan turns that into plus or minus 90 degrees.
		float angle = Mathf.Atan((tmplocalPos2.y - tmplocalPos1.y)/(tmplocalPos2.x - tmplocalPos1.x))*57.29578f;
		
		mFlash.transform.localPosition = new Vector3( (tmplocalPos1.x+tmplocalPos2.x)/2f, (tmplocalPos1.y+tmplocalPos2.y)/2f, mFlash.transform.localPosition.z);
		// Rotate adds to the current rotation, so the bar is expected to start unrotated and be
		// positioned only once.
		mFlash.transform.Rotate(new Vector3(0f , 0f , angle));
		mFlash.transform.localScale = new Vector3(tDistance/mFlashWidth, mFlash.transform.localScale.y, mFlash.transform.localScale.z);
		
		mIsCanClick = canClick;
		if(!mIsCanClick)
		{
			UISprite myUISprite = mDanceButton1.GetComponent<UISprite>();
			myUISprite.spriteName = "click_btn/miss_btn";
			
			mDanceButton1.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
			
			myUISprite = mDanceButton2.GetComponent<UISprite>();
			myUISprite.spriteName = "click_btn/miss_btn";
			
			mDanceButton2.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
		}
	}
	
	
	
	
	
	
	
	private void onButtonShowEnd()
	{
		if(!mIsCanClick)
		{
			// Two zero scores are sent, one for each sub-button, so the listener gets a result per
			// button.
			mOnceScore = 0;
			sendOnceScore(mOnceScore);
			sendOnceScore(mOnceScore);
			
			Destroy(this.gameObject);
		}
		else
		{
			// A button whose effect has ended is kept in buttonNClicked, so it counts as pressed too.
			bool tButton1Pressed = isButton1Clicked || button1Clicked;
			bool tButton2Pressed = isButton2Clicked || button2Clicked;
			// Unpressed buttons are scored as misses. If neither was pressed, two zeros are sent
			// and every sprite is blanked. If one was pressed, a single zero is sent and only the
			// other button is blanked.
			if(!tButton1Pressed && !tButton2Pressed)
			{
				// Flagging both buttons as in progress also stops the press handlers from scoring
				// after this point.
				isButton1Clicked = true;
				isButton2Clicked = true;
				
				mOnceScore = 0;
				sendOnceScore(mOnceScore);
				sendOnceScore(mOnceScore);
				
				mDanceButton1.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
				mDanceButton2.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
				
				UISprite[] tSprites = transform.GetComponentsInChildren<UISprite>();
				foreach(UISprite tUISprite in tSprites)
				{
					tUISprite.spriteName = "";
				}
				
				mFlash.SetActive(false);
				
				foreach(GameObject tObj in mScoreMiss)
				{
					tObj.SetActive(true);
					tObj.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
				}
				
				StartCoroutine(showMissEffect());
			}
			else if(tButton1Pressed && !tButton2Pressed)
			{
				isButton2Clicked = true;
				
				mOnceScore = 0;
				sendOnceScore(mOnceScore);
				
				mDanceButton2.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
				
				UISprite[] tSprites = mDanceButton2.transform.GetComponentsInChildren<UISprite>();
				foreach(UISprite tUISprite in tSprites)
				{
					tUISprite.spriteName = "";
				}
				
				mFlash.SetActive(false);
				
				mScoreMiss[1].SetActive(true);
				mScoreMiss[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
				
				StartCoroutine(showMissEffect());
			}
			else if(!tButton1Pressed && tButton2Pressed)
			{
				isButton1Clicked = true;
				
				mOnceScore = 0;
				sendOnceScore(mOnceScore);
				
				mDanceButton1.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
				
				UISprite[] tSprites = mDanceButton1.transform.GetComponentsInChildren<UISprite>();
				foreach(UISprite tUISprite in tSprites)
				{
					tUISprite.spriteName = "";
				}
				
				mFlash.SetActive(false);
				
				mScoreMiss[0].SetActive(true);
				mScoreMiss[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
				
				StartCoroutine(showMissEffect());
			}
			else 
			{
				// Both buttons were already pressed, so nothing is scored here; the flag only
				// blocks further presses.
				mDanceEffectOver = true;
			}
		}
	}
	
	IEnumerator showMissEffect()
	{
		yield return new WaitForSeconds(1f);
		// Destroy removes the whole pair, including any effect of the other button that is still
		// running.
		Destroy(gameObject);
	}

	private void onButton1Press(GameObject pObj, bool pPressed)
	{
		if(!mIsCanClick)
			return;
		
		if(button1Clicked)
			return;
		
		if(isButton1Clicked)
			return;
		
		if(mDanceEffectOver)
			return;
		
		if(pObj != mDanceButton1 || !pPressed)
			return;
		
		// Collapsing the collider and setting isButton1Clicked before scoring keeps a repeated
		// press from grading this button twice.
		mDanceButton1.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
		
		isButton1Clicked = true;
		mDanceButton1Pressed = pPressed;
		mCurClickButton = mDanceButton1;
		// onButtonPress reads this ClickEffects child to grade the hit.
		mBtnScoreObj = mDanceButton1.transform.Find("ClickEffects").gameObject;
		
		onButtonPress();
	}
	
	private void onButton2Press(GameObject pObj, bool pPressed)
	{
		if(!mIsCanClick)
			return;
		
		if(button2Clicked)
			return;
		
		if(isButton2Clicked)
			return;
		
		if(mDanceEffectOver)
			return;
		
		if(pObj != mDanceButton2 || !pPressed)
			return;
		
		mDanceButton2.GetComponent<BoxCollider>().size = new Vector3(0f , 0f , 0f);	
		
		isButton2Clicked = true;
		mDanceButton2Pressed = pPressed;
		mCurClickButton = mDanceButton2;
		mBtnScoreObj = mDanceButton2.transform.Find("ClickEffects").gameObject;
		
		onButtonPress();
	}
	

	
	
	private void onButtonPress()
	{
		// Scales from 0.3 up to 0.7 score 3. Scales from 0.7 up to 1, and from 0.2 up to 0.3,
		// score 2. Scales from 0 up to 0.2, and 1 or more, score 1, and a negative scale scores 0.
		// For example, 0.5 gives 3 and shows Perfect.
		if(mBtnScoreObj.transform.localScale.x >= 1f )	{
			mOnceScore = 1;
		}
		else if(mBtnScoreObj.transform.localScale.x >= 0.7f )	{
			mOnceScore = 2;
		} 
		else if(mBtnScoreObj.transform.localScale.x >= 0.3f )	{
			mOnceScore = 3;
		}
		else if(mBtnScoreObj.transform.localScale.x >= 0.2f )	{
			mOnceScore = 2;
		}
		else if(mBtnScoreObj.transform.localScale.x >= 0f )	{
			mOnceScore = 1;
		}
		else {
			mOnceScore = 0;
		}
		
		sendOnceScore(mOnceScore);
		
		StartCoroutine( showClickEffects() );
	}
	
	
	
	
	
	
	
	
	IEnumerator showClickEffects()
	{
		// Only the pressed button's sprites are blanked, so the other button stays tappable.
		UISprite[] tSprites = mCurClickButton.transform.GetComponentsInChildren<UISprite>();
		foreach(UISprite tUISprite in tSprites)
		{
			tUISprite.spriteName = "";
		}
		
		// The bar hides on the first press and stays hidden.
		mFlash.SetActive(false);
		
		if(mOnceScore == 3) 	{
			
			if(mCurClickButton == mDanceButton1) {
				mScorePerfect[0].SetActive(true);
				mScorePerfect[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
			}else {
				mScorePerfect[1].SetActive(true);
				mScorePerfect[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
			}
		}
		else if(mOnceScore == 2) {
			
			if(mCurClickButton == mDanceButton1) {
				mScoreCool[0].SetActive(true);
				mScoreCool[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
			}else {
				mScoreCool[1].SetActive(true);
				mScoreCool[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
			}
		}
		else if(mOnceScore == 1) {
			
			if(mCurClickButton == mDanceButton1) {
				mScoreGood[0].SetActive(true);
				mScoreGood[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
			}else {
				mScoreGood[1].SetActive(true);
				mScoreGood[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
			}
		}
		else { 
			
			if(mCurClickButton == mDanceButton1) {
				mScoreMiss[0].SetActive(true);
				mScoreMiss[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
			}else {
				mScoreMiss[1].SetActive(true);
				mScoreMiss[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
			}
		}
		
		ParticleSystem[] tParticles = mCurClickButton.transform.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem tParticle in tParticles)
		{
			tParticle.Play();
		}
		
		yield return new WaitForSeconds(1f);
		
		// If both flags are set, the other button was pressed during this wait and mCurClickButton
		// now points to it, so this coroutine finishes the earlier button. Trace: button 1 is
		// pressed, then button 2 half a second later. At one second both are in progress and the
		// current button is button 2, so button1Clicked is set. At 1.5 seconds only button 2 is in
		// progress, so button2Clicked is set and the pair is destroyed.
		if( isButton1Clicked && isButton2Clicked) {
			if(mCurClickButton == mDanceButton1) {
				isButton2Clicked = false;
				button2Clicked = true;
			} else {
				isButton1Clicked = false;
				button1Clicked = true;
			}
		} else {
			
			if(mCurClickButton == mDanceButton1) {
				isButton1Clicked = false;
				button1Clicked = true;
			} else {
				isButton2Clicked = false;
				button2Clicked = true;
			}
		}
		
		if(button1Clicked && button2Clicked)
			Destroy(gameObject);
	}
	
}
