/*
 * Base for dance buttons: sendOnceScore broadcasts one score, together with the clickable flag,
 * through the static sendScore event.
 */
using UnityEngine;

public class DanceSceneButton : MonoBehaviour
{
	public static event System.Action<int,bool> sendScore;
	protected int mOnceScore;
	
	protected bool mIsCanClick = false;
	
	void Start ()
	{

	}
	
	void Update ()
	{
		
	}
	
	protected void sendOnceScore(int pOnceScore)
	{
		if(sendScore!=null)
			sendScore(pOnceScore,mIsCanClick);
	}
}
