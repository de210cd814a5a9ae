using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A slot of the maker's own dungeon list (setFileId) or of its published list (setPunblicedId).
/// The makeListPanel sits three parents up. A card can be dragged onto another slot.
/// </summary>
public class dungeonCardBtn : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler {

	public int myid;

	makeListPanel panel(){
		return transform.parent.parent.parent.gameObject.GetComponent<makeListPanel>();
	}

	public void setFileId(int id){
		myid = id;
		GetComponent<Button>().onClick.AddListener(()=>
			{
				panel().clickCard(myid);
			});
	}

	public void setPunblicedId(int id){
		myid = id;
		GetComponent<Button>().onClick.AddListener(()=>
			{
				panel().clickCardPublished(myid);
			});
	}

	public void OnBeginDrag(PointerEventData eventData){
		panel().setDragCard(myid, eventData.position);
	}

	public void OnDrag(PointerEventData eventData){
		panel().setDragMove(eventData.position);
		panel().scrollPos(eventData.position);
	}

	public void OnEndDrag(PointerEventData eventData){
		panel().endDragCard(myid);
	}

	public void OnDrop(PointerEventData eventData){
		panel().droppedCard(myid);
	}
}
