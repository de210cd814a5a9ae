using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button for one sword, shield or body in the equipPanel, which sits four parents up.
/// </summary>
public class equipBtn : MonoBehaviour {

	public int myid;

	/// <summary>
	/// Swords are 0 to 11 and shields 12 to 23, as clickEquip takes them.
	/// </summary>
	public void initialize(int id){
		myid = id;
		GetComponent<Button>().onClick.AddListener(()=>
			{
				transform.parent.parent.parent.parent.gameObject.GetComponent<equipPanel>().clickEquip(myid);
			});
	}

	/// <summary>
	/// id is the body's place in the list.
	/// </summary>
	public void initializeBody(int id){
		myid = id;
		GetComponent<Button>().onClick.AddListener(()=>
			{
				transform.parent.parent.parent.parent.gameObject.GetComponent<equipPanel>().clickEquipBody(myid);
			});
	}
}
