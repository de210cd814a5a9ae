using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour picker for the selected event. For the map editor it lists one button per colour of the
/// part; the avatar editor's colour buttons are part of the window and send clickchangeCurrentParts
/// themselves. The pick goes to the editor that opened the window as changeColorDone.
/// </summary>
public class partsColorWin : _WINbase
{
	GameObject editor;

	public void showStart(localEvent ev, parts p)
	{
		editor = transform.parent.GetComponentInChildren<editMapController>(true).gameObject;
		foreach (Transform child in transform.Find("list"))
		{
			Destroy(child.gameObject);
		}
		for (int i = 0; i < p.color; i++)
		{
			int c = i;
			GameObject g = (GameObject)Instantiate(Resources.Load("maker/partsBtn"), new Vector3(0, 0, 0), Quaternion.identity);
			g.transform.SetParent(transform.Find("list"));
			g.transform.localScale = new Vector3(1, 1, 1);
			g.transform.Find("image").GetComponent<Image>().sprite = Resources.Load("partsSprite/p" + p.id + "_" + i, typeof(Sprite)) as Sprite;
			g.transform.Find("select").gameObject.SetActive(i == ev.color);
			g.GetComponent<Button>().onClick.AddListener(() =>
			{
				clickchangeCurrentParts(c);
				hideStart();
			});
		}
		show();
	}

	public void showStartAvatar(localEvent ev)
	{
		editor = transform.parent.GetComponentInChildren<editAvatarController>(true).gameObject;
		show();
	}

	public void clickchangeCurrentParts(int color)
	{
		editor.SendMessage("changeColorDone", color);
	}

	public void hideStart()
	{
		hide();
	}
}
