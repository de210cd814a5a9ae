/*
 * Steam achievement and stat hooks: every method returns at once when GM.NOSTEAM is set, and the
 * one-argument changeGameStates passes 0 as the value.
 */
using UnityEngine;

public class SteamController : MonoBehaviour
{
	public gameController GC;

	public void changeGameStates(int id)
	{
		if(GM.NOSTEAM){
			return;
		}else{
			changeGameStates(id,0);
		}
	}

	public void changeGameStates(int id,int value)
	{
		if(GM.NOSTEAM){
			return;
		}else{	
		}
	}

	public void UnlockAchievement(int id)
	{
		if(GM.NOSTEAM){
			return;
		}else{
		}
	}
}
