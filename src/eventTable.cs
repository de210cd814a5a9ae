/*
 * Holds the candidate actions for one event id and picks one of them by weight. The choice is
 * cached in selectedEventnum, and initialize clears it so the next call draws again.
 */
using MsgPack.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class eventTable{
	public int id;
	public bool exist;
	public int selectedAction;

    [MessagePackMember(3)]
    public List<eventAction> eventActions = new List<eventAction>();

    [MessagePackMember(4)]
    public int selectedEventnum = -1;

    public eventTable() { }

	public eventTable(int id,eventAction ev){
		this.id = id;
		this.eventActions.Add(ev);
		this.exist = false;
	}

	public void initialize(){
		this.selectedEventnum = -1;
		this.exist = false;
		this.selectedAction = 0;
	}

	/// <summary>
	/// Draws a value from 0 to 9999 and walks the running total of the weights, choosing the first
	/// index whose total is at least the draw. For example, weights 3000 and 7000 give index 0 for
	/// draws up to 3000 and index 1 above that. With a single action, no draw is made. If the
	/// weights add up to less than the draw, index 0 is used. An empty list throws.
	/// </summary>
	public eventAction getEventNum(){
		if(this.selectedEventnum == -1){
			int randomValue = 0;
			if(this.eventActions.Count > 1){
				int mediationValue = Random.Range(0,10000);
				int nowvalue = 0;
				for(int i = 0;i < this.eventActions.Count;i++){
					nowvalue += this.eventActions[i].random;
					if(mediationValue <= nowvalue){
						randomValue = i;
						break;
					}
				}
			}
			this.selectedEventnum = randomValue;
			this.eventActions[this.selectedEventnum].pid = this.id;
		}
		this.selectedAction = this.eventActions[this.selectedEventnum].action;
		return this.eventActions[this.selectedEventnum];
	}
}
