using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card of the dungeon list; the playDungeonList sits three parents up.
/// </summary>
public class dungeonCardBtnWorld : MonoBehaviour {

	public int myid;

	public void setFileId(int id){
		myid = id;
		GetComponent<Button>().onClick.AddListener(()=>
			{
				transform.parent.parent.parent.gameObject.GetComponent<playDungeonList>().clickCard(myid);
			});
	}
}
