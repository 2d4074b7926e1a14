using UnityEngine;

/// <summary>
/// Holds the effect prefab an unlockable button shows.
/// </summary>
public class GameUnlockItemController : MonoBehaviour
{
    public GameObject unlockEffectObjectPrefab;
}

/// <summary>
/// Holds the message type of the invitation popup it sits on.
/// </summary>
public class GameUiInvitationAutoController : MonoBehaviour
{
    public PopupMessageTypes PopupMessageType { get; set; }
}

/// <summary>
/// The rotation and offset a makeup tool takes while its button's tool is dragged.
/// </summary>
public class GameUIButtonRecordScript : MonoBehaviour
{
    public Vector3 targetLocalEulr;
    public Vector3 targetOffSetPos;
}

/// <summary>
/// Only switched on and off by the scenes.
/// </summary>
public class WindowAutoYaw : MonoBehaviour
{
}

/// <summary>
/// Only referenced as a field type.
/// </summary>
public class MessageSender : MonoBehaviour
{
}
