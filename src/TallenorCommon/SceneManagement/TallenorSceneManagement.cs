using UnityEngine;

namespace TallenorCommon.SceneManagement
{
    /// <summary>
    /// What a scene manager needs from the controller that runs it.
    /// </summary>
    public interface ITallenorSceneManagerController
    {
        Transform SceneCharacterTrans { get; }
        Transform SceneUIRootTrans { get; }
    }

    [System.Flags]
    public enum TallenorGestureType
    {
        None = 0,
        Tap = 1,
        Drag = 2,
        Pinch = 4,
    }

    [System.Flags]
    public enum SceneElementType
    {
        None = 0,
        UI = 1,
        Content = 2,
    }

    public enum SceneStatus
    {
        None = 0,
        ScenePlay,
        SceneEnd,
    }

    // Held by the dance scene as fields; nothing is called on them.
    public class TallenorSceneRoleAnimationFlowController
    {
    }

    public class TallenorSceneRoleAnimFlowClipInfo
    {
    }

    public class TallenorSceneObjectFollow : MonoBehaviour
    {
    }
}
