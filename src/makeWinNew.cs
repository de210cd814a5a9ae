/*
 * Runs the window that creates a new map. showStart labels the controls, resets name, comment and
 * size fields, opens the window, and shows the size limit from GM.MyData.getMapmax(). Size presets
 * write one value into both X and Y when it is within that limit. clickNew checks name plus
 * comment remotely, then with ngword, replaces an empty name with a default, and behind the
 * connecting screen asks editMap to create the file with the parsed size.
 */
using UnityEngine;
using UnityEngine.UI;

public class makeWinNew : _WINbase {

	public GameObject makePanel;
	int sizeid;

	public void showStart()
	{
		//Load済みname使う為、ここでセット
		transform.Find("infobox/InputName/Placeholder").GetComponent<Text>().text = GM.message[233];
		transform.Find("infobox/InputComment/Placeholder").GetComponent<Text>().text = GM.message[234];
		transform.Find("infobox/btnMake/tx").GetComponent<Text>().text = GM.message[237];

		// Fields are reset on every open, so X and Y go back to 10.
		clearInput();
		show();
		mainController.IC.moveScene(-1);
		transform.Find("infobox/titlesize").GetComponent<Text>().text = GM.message[236] + GM.MyData.getMapmax().ToString();
		transform.Find("infobox/InputY/x").GetComponent<Text>().text = GM.message[634];
		transform.Find("infobox/InputX/x").GetComponent<Text>().text = GM.message[635];
		// All five preset lock icons are hidden on each open.
		transform.Find("infobox/size3/lock").gameObject.SetActive(false);
		transform.Find("infobox/size2/lock").gameObject.SetActive(false);
		transform.Find("infobox/size4/lock").gameObject.SetActive(false);
		transform.Find("infobox/size5/lock").gameObject.SetActive(false);
		transform.Find("infobox/size6/lock").gameObject.SetActive(false);
	}


	public override void showDone()
	{
		mainController.IC.moveScene(16);
		mainController.helpView.show(GM.message[235]);
	}

	public void hideStart()
	{
		hide();
	}

	public override void hideDone()
	{
	}

	void clearInput()
	{
		transform.Find("infobox/InputName").GetComponent<InputField>().text = "";
		transform.Find("infobox/InputComment").GetComponent<InputField>().text = "";
		transform.Find("infobox/InputX").GetComponent<InputField>().text = "10";
		transform.Find("infobox/InputY").GetComponent<InputField>().text = "10";
	}

	/// <summary>
	/// Preset ids above getMapmax() are ignored and leave the fields unchanged; with a limit of 4,
	/// clickSize(5) does nothing.
	/// </summary>
	public void clickSize(int id)
	{
		if (id <= GM.MyData.getMapmax())
		{
			transform.Find("infobox/InputX").GetComponent<InputField>().text = id.ToString();
			transform.Find("infobox/InputY").GetComponent<InputField>().text = id.ToString();
		}
	}

	//使ってない
	public void changeEdit(InputField inp)
	{
		int n = int.Parse(inp.text.ToString());
		if (n < 5)
		{
			n = 5;
		}
		if (n > GM.MyData.getMapmax())
		{
			Debug.Log(n);
			n = GM.MyData.getMapmax();
		}
		inp.text = n.ToString();
	}

	void setMyInfo()
	{
	}

	/// <summary>
	/// Returns the parsed field with no range check: "12" gives 12, and empty or non-numeric text
	/// gives 10.
	/// </summary>
	int readSize(string path)
	{
		int n;
		if (!int.TryParse(transform.Find(path).GetComponent<InputField>().text, out n))
		{
			n = 10;
		}
		return n;
	}

	public void clickNew()
	{
		// The callback checks these captured values, not whatever the fields hold when it runs.
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name + comment, (bool res, string msg) => {
			if (res) {
				if (!new ngword(name).result || !new ngword(comment).result)
				{
					mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
					return;
				}

				mainController.editMap.setParent(makePanel);
				//params
				if (string.IsNullOrEmpty(name))
				{
					// The ngword check above ran on the empty value before this default was put
					// in.
					name = GM.message[156];
				}
				GC.blackScreen.showConnecting(new blackScreen.dialogCallback(() =>
				{
					// Comment and size are read again from the fields at this point. X or Y
					// that is not an integer falls back to the default size of 10.
					mainController.editMap.newFile(name, transform.Find("infobox/InputComment").GetComponent<InputField>().text, readSize("infobox/InputX"), readSize("infobox/InputY"));
				}));
			}
			else {
				main.View(msg);
			}
		});
	}

	public void doneInputName()
	{
		if (!new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result)
		{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
		}
	}

	public void doneInputComment()
	{
		if (!new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result)
		{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
		}
	}

	public void changeInput()
	{
		// Writes the name back after GM.RemoveNewLine; the comment field is left as typed.
		transform.Find("infobox/InputName").GetComponent<InputField>().text = GM.RemoveNewLine(transform.Find("infobox/InputName").GetComponent<InputField>().text);
	}
}
