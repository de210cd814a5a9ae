/*
 * Editor context-menu tool that sorts a new mapparts list by id and logs each part as id, j, jd
 * and price on its own line. For each part it also builds an Image object under nodeButtonList
 * with that part's sprite and an id label in the font set here.
 */
using System;
using UnityEngine;

public class TestNov13 : MonoBehaviour
{
	public RectTransform nodeButtonList;
	public Font			 font;
	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update () {
		
	}
	[ContextMenu("打印所有商店组件元素")]
	public void ShowAllShopitem()
	{
		var pack = new mapparts();
		string str = "";
		pack.partsList.Sort((a, b) => a.id.CompareTo(b.id));
		foreach(var p in pack.partsList)
		{
			str += string.Join(",", p.id.ToString(), p.j, p.jd, p.price.ToString()) + "\r\n";

			var obj = new GameObject();
			var sp = Resources.Load("partsSprite/p" + p.id.ToString(), typeof(Sprite)) as Sprite;
			if(sp == null)
			{
				// If the plain sprite name is missing, the _0 variant is tried; if both are
				// missing, the Image gets a null sprite.
				sp = Resources.Load("partsSprite/p" + p.id.ToString() +"_0", typeof(Sprite)) as Sprite;
			}
			obj.AddComponent<UnityEngine.UI.Image>().sprite = sp;
			var sub = new GameObject();
			sub.AddComponent<UnityEngine.UI.Text>().text = p.id.ToString();
			sub.GetComponent<UnityEngine.UI.Text>().font = font;
			sub.GetComponent<UnityEngine.UI.Text>().fontSize = 30;
			// The label is parented to the icon before the icon goes under nodeButtonList.
			sub.transform.SetParent(obj.transform);
			obj.transform.SetParent(nodeButtonList);
			obj.name = p.id.ToString();
		}

		Debug.Log(str);
	}
}
