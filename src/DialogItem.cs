/*
 * Holds the text and image references of one dialog entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogItem : MonoBehaviour
{
	public Text text;

	public Image image;
}
