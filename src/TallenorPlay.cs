namespace TallenorPlay
{
    /// <summary>
    /// Kind of an audio cue; a cue made without a type has Default.
    /// </summary>
    public enum GameAudioClipType
    {
        Default = 0,
    }
}
