/*
 * Avatar part button that tints its child image from a shared palette when it starts and, on
 * click, sends its id to whichever editor controller is assigned.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class editPartsBtnAvatar : MonoBehaviour
{
	public int myid;

	[SerializeField]
	VoxelRenderer ColorSet;
	[SerializeField]
	GameObject editorcontroller;
	[SerializeField]
	GameObject editorcontroller_P;

    void Start()
	{
		GenerateColor();
	}

    public void clickParts()
    {
        // The second controller is used only when the first is unassigned.
        if (editorcontroller != null)
        {
            editorcontroller.SendMessage("clickchangeCurrentParts", myid);
        }
        else {
            editorcontroller_P.SendMessage("clickchangeCurrentParts", myid);
        }

    }

    public void CloseWindow(partsColorWin win)
    {

        if (win)
        {
            win.hideStart();
        }
    }

	

	[ContextMenu("GenerateColor")]
	void GenerateColor()
	{
		// The modulo wraps ids past the palette end, so with 8 colors id 10 gets color 2.
		transform.Find("image").GetComponent<UnityEngine.UI.Image>().color = ColorSet.colorSet[myid%ColorSet.colorSet.Length];
	}

}
