/*
 * Makes a sprite blink once it has rested in place. Every half second a coroutine compares the
 * position with the last one recorded. After six checks that found no movement, it plays a loaded
 * clip if music is on and an AudioSource exists, waits for the clip to end and restores the
 * original clip. It then blinks the sprite, 0.8 seconds shown and 0.5 seconds hidden, until the
 * object moves.
 */
using UnityEngine;
using System.Collections;

public class NoseStripGliter : MonoBehaviour {
	
	private UISprite mUISprite;
	private float noStopTime;
	private Vector3 mLastePos;
	private int mStopCount = 0;
	private bool mShouldGliter = true;

	// Use this for initialization
	void Start ()
	{
		mUISprite = transform.GetComponent<UISprite>(); 
		if( mUISprite != null ) {
			StartCoroutine( StripGliter() );
		}
		mLastePos = transform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	IEnumerator StripGliter ()
	{
		// mStopCount is not reset by movement, so the loop ends after six motionless checks in
		// total, not six in a row.
		while( mStopCount < 6 ) {
			if( transform.position == mLastePos ) {
				mStopCount++;
			}
			else {
				mLastePos = transform.position;
			}
			yield return new WaitForSeconds(0.5f);
		}
		
		if(TallenorCommon.GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn)
		{
			AudioSource audioSource = transform.GetComponent<AudioSource>();
			if (audioSource != null) 
			{
				AudioClip originalClip = audioSource.clip;
				audioSource.clip = (Resources.Load("1.01") as AudioClip);
				transform.GetComponent<AudioSource>().Play();
				while (transform.GetComponent<AudioSource>().isPlaying)
					yield return new WaitForEndOfFrame();

				audioSource.clip = originalClip;
			}
		}
		
		while(mShouldGliter) {
			mUISprite.enabled = !mUISprite.enabled;
			if( mLastePos != transform.position ) {
				mUISprite.enabled = true;
				mShouldGliter = false;
			}
			
			if(mUISprite.enabled) {
				yield return new WaitForSeconds(0.8f);	
			}
			else {
				yield return new WaitForSeconds(0.5f);	
			}
		}
	}
}
