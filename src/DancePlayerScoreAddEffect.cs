/*
 * Plays the object's Animation whenever its UILabel text changes. The text is polled every frame,
 * and a change that arrives while the animation is still playing is skipped.
 */
using UnityEngine;

public class DancePlayerScoreAddEffect : MonoBehaviour
{	
	UILabel mUILabel;
	Animation mAnim;
	string mText;
	
	void Start ()
	{
		mUILabel = transform.GetComponent<UILabel>();
		mAnim = transform.GetComponent<Animation>();
		
		if( mUILabel != null ) {
			mText = mUILabel.text;
		}
	}
	
	void Update ()
	{
		if (mUILabel != null) {
			if (mText != mUILabel.text) {
				mText = mUILabel.text;
				PlayAnim();
			}
		}
	}
	
	void PlayAnim()
	{
		if( !mAnim.isPlaying )
		{
			mAnim.Play();
		}
	}
}
