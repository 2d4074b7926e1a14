/*
 * Holds a public MessageSender reference and has no behavior of its own.
 */
using UnityEngine;

public  class GameChooseMessageSender :MonoBehaviour {

	public MessageSender mMessageSender;
	

}
