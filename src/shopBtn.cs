/*
 * Buy button in a shop list that passes its item id, price and index to the shopPanel three levels
 * up, until offButton disables it.
 */
using UnityEngine;

using UnityEngine.UI;

public class shopBtn : MonoBehaviour {

	public int myid;
	public int myPrice;
	public int no;
	private bool active;

	// Use this for initialization
	void Start () {
		
	}


	public void initialize(int id,int price,int no){
		active = true;

		this.no = no;
		GetComponent<Button>().onClick.AddListener(()=>
			{
				clickBuy();
			});
		myid = id;
		myPrice = price;
	}
	public void clickBuy(){
		
		if (active) {
			// Depends on the button sitting exactly three levels below shopPanel.
			transform.parent.parent.parent.gameObject.GetComponent<shopPanel> ().clickBuy (myid,myPrice,no);
		}


	}
	public void offButton(){
		active = false;
	}



}
