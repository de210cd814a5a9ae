/*
 * Component carrying a message, a grid position and a gold amount; those four fields use
 * MessagePack member indices 0–3, while goldObject has no index.
 */
using UnityEngine;
using MsgPack.Serialization;

public class dyingMessageData : MonoBehaviour {
	[MessagePackMember(0)][SerializeField]
	public string message;
	[MessagePackMember(1)][SerializeField]
	public int x;
	[MessagePackMember(2)][SerializeField]
	public int y;
	[MessagePackMember(3)][SerializeField]
	public int gold;
	public GameObject goldObject;
	
	/// <summary>
	/// Sets message and position only; gold keeps its default of 0.
	/// </summary>
	public dyingMessageData (string message, int x, int y){
		this.message = message;
		this.x = x;
		this.y = y;
	}

	public dyingMessageData (){
		this.message = "";
		this.x = 0;
		this.y = 0;
	}
}
