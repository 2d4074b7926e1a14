/*
 * Holds a popup message type and priority; the constructor sets priority to Default and leaves the
 * type unset.
 */
using UnityEngine;
using TallenorPlay;

public class GameNewsMessage
{
    public PopupMessageTypes msgType;
    public PopupMessagePriority msgPriority;

    public GameNewsMessage()
    {
        msgPriority = PopupMessagePriority.Default;
    }
}
