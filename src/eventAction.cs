/*
 * One candidate action of an event: action code, selection weight, position, options, messages and
 * active flag, serialised with MessagePack indices 0–7.
 */
using MsgPack.Serialization;
using UnityEngine;

public class eventAction{
	public int pid; //eventActionが保持しているeventTableのid
	[MessagePackMember(0)]
	public int action;
	[MessagePackMember(1)]
	public int random;
	[MessagePackMember(2)]
	public int x;
	[MessagePackMember(3)]
	public int y;
	[MessagePackMember(4)]
	public int[] option = new int[0];
	[MessagePackMember(5)]
	public string[] message = new string[0];
	[MessagePackMember(6)]
	public bool active;
	[MessagePackMember(7)]
	public int xy;
	public GameObject eventObj;
    public bool nowLock;
    public int originalEventID;

    public eventAction(){}

    /// <summary>
    /// Options and messages are appended one at a time, and random is set to 10000, the full range
    /// that eventTable.getEventNum draws from.
    /// </summary>
    public eventAction(int action, int[] option, string[] message) {
        this.action = action;
        for (int i = 0; i < option.Length; i++) {
            this.addOtion(option[i]);
        }
        for (int i = 0; i < message.Length; i++) {
            this.addMessage(message[i]);
        }
        this.random = 10000;
    }

    /// <summary>
    /// Shallow copy: the option and message arrays are shared with the source until either copy
    /// calls addOtion or addMessage, which assign a new resized array.
    /// </summary>
    public eventAction Clone() {
        return this.MemberwiseClone() as eventAction;
    }

    /// <summary>
    /// Each call allocates an array one element longer and copies the old contents, so adding n
    /// items copies about n²/2 elements.
    /// </summary>
    public void addOtion(int op) {
        System.Array.Resize(ref this.option, this.option.Length + 1);
        this.option[this.option.Length-1] = op;
    }

    public void addMessage(string msg) {
        System.Array.Resize(ref this.message, this.message.Length + 1);
        this.message[this.message.Length-1] = msg;
    }
}
