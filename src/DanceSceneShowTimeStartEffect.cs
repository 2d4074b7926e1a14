/*
 * Behaviour whose Start, Update and PlayEffects methods are all empty.
 */
using UnityEngine;

public class DanceSceneShowTimeStartEffect : MonoBehaviour
{
	void Start ()
	{

	}
	
	
	void Update ()
	{
		
	}
	
	void PlayEffects()
	{
			
	}	
}
