using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One slot card in the avatar list. A click opens the slot; a drag carries the card over the list
/// and a drop on another slot of the same tab moves it there when that slot is empty.
/// </summary>
public class AvatarCardBtn : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
{
	public int myid;
	bool published;

	public void setFileId(int id)
	{
		myid = id;
		published = false;
		GetComponent<Button>().onClick.AddListener(clickCard);
	}

	public void setPunblicedId(int id)
	{
		myid = id;
		published = true;
		GetComponent<Button>().onClick.AddListener(clickCard);
	}

	public void clickCard()
	{
		if (published)
		{
			listPanel().clickCardPublished(myid);
		}
		else
		{
			listPanel().clickCard(myid);
		}
	}

	public void OnBeginDrag(PointerEventData ped)
	{
		listPanel().setDragCard(myid, ped.position);
	}

	public void OnDrag(PointerEventData ped)
	{
		listPanel().setDragMove(ped.position);
		listPanel().scrollPos(ped.position);
	}

	/// <summary>
	/// Runs on the dragged card after any drop, so the drop target has already moved the card.
	/// </summary>
	public void OnEndDrag(PointerEventData ped)
	{
		listPanel().endDragCard(myid);
	}

	public void OnDrop(PointerEventData ped)
	{
		listPanel().droppedCard(myid);
	}

	// The card is a child of filebox/GridGroup in the list panel.
	makeAvatarListPanel listPanel()
	{
		return transform.parent.parent.parent.GetComponent<makeAvatarListPanel>();
	}
}
