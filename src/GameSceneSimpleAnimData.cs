using UnityEngine;
using TallenorPlay;

/// <summary>
/// Pairs an animation name with an optional audio cue to play alongside it; both are held read-only
/// after construction.
/// </summary>
public class GameSceneSimpleAnimData
{
	private string targetAnimName;
	private string targetAudioName;
	
	/// <summary>
	/// The audio name defaults to an empty string, not null, when only an animation is given.
	/// </summary>
	public GameSceneSimpleAnimData(string pTargetAnimName, string pTargetAudionName = "")
	{
		targetAnimName = pTargetAnimName;
		targetAudioName = pTargetAudionName;
	}
	
	public string TargetAnimName
	{
		get
		{
			return targetAnimName;
		}
	}
	
	public string TargetAudionName
	{
		get
		{
			return targetAudioName;
		}
	}
}
