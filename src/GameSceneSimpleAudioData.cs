using UnityEngine;
using TallenorPlay;

/// <summary>
/// Describes one audio cue: the clip name, a delay before it plays, and an optional clip type.
/// </summary>
public class GameSceneSimpleAudioData
{
	private string targetAudioName;
	private float targetAudioDelay;
	private GameAudioClipType targetAudioType;

    /// <summary>
    /// This overload leaves the clip type at the enum's default value, so a caller cannot tell it
    /// from one set explicitly to that value.
    /// </summary>
    public GameSceneSimpleAudioData(string pTargetAudioName, float pTargetAudioDelay = 0.0f)
	{
		targetAudioName = pTargetAudioName;
		targetAudioDelay = pTargetAudioDelay;
	}
	
	/// <summary>
	/// Delay defaults to zero, meaning the cue has no added wait.
	/// </summary>
	public GameSceneSimpleAudioData(GameAudioClipType pTargetAudioType, string pTargetAudioName, float pTargetAudioDelay = 0.0f)
	{
		targetAudioType = pTargetAudioType;
		targetAudioName = pTargetAudioName;
		targetAudioDelay = pTargetAudioDelay;
	}
	
	public string TargetAudioName
	{
		get
		{
			return targetAudioName;
		}
	}
	
	public float TargetAudioDelay
	{
		get
		{
			return targetAudioDelay;
		}
	}
	
	public GameAudioClipType TargetAudioType
	{
		get
		{
			return targetAudioType;
		}
	}
}
