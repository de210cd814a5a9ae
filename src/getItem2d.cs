/*
 * Plays a one-shot item pickup pop-up. init picks a sword or shield sprite, starts the image
 * invisible at a fixed spot, and floats it up 150 units over 1.8 s before destroying the object.
 * After 0.15 s, itemGetEnd reveals it at 0.2 scale and tweens it to 1.2, then back to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class getItem2d : MonoBehaviour {

    public void init(int itemid) {
        string imgpath = "";
        // Ids of 100 and above map to shields, so 103 loads "Items/item_shield_3"; lower ids load
        // "Items/item_sword_<id>".
        if (itemid>=100) {
            imgpath="item_shield_"+(itemid-100);
        }
        else {
            imgpath="item_sword_"+itemid;
        }
        GetComponent<Image>().color = new Vector4(1,1,1,0);
        GetComponent<Image>().sprite = Resources.Load("Items/"+imgpath, typeof(Sprite)) as Sprite;
        StartCoroutine(itemGetEnd());

        GetComponent<RectTransform>().anchoredPosition = new Vector2(-307, -100);
        GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
        LeanTween.move(GetComponent<RectTransform>(), new Vector2(-307, 50), 1.8f).setOnComplete( endAnime2 );
    }

    private IEnumerator itemGetEnd() {

        yield return new WaitForSeconds(0.15f);
        GetComponent<Image>().color = new Vector4(1,1,1,1);
        transform.localScale = new Vector3(0.2f,0.2f,0.2f);
        LeanTween.scale(gameObject, new Vector3(1.2f,1.2f,1.2f),0.15f).setOnComplete(scaleEnd);
    }
    private void scaleEnd () {
        LeanTween.scale(gameObject, new Vector3(1,1,1),0.05f).setOnComplete(scaleEnd2);
    }
    private void scaleEnd2 () {
    }

    /// <summary>
    /// Ends the pop-up when the 1.8 s rise completes.
    /// </summary>
    private void endAnime2() {
        Destroy(gameObject);
    }
}
