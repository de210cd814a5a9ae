/*
 * Drives the window for creating a new avatar. It clears the name and comment fields, resets the
 * type choice to the first of three buttons, and on confirmation validates the text remotely
 * through HealthyPlayRequest. It then checks the text with ngword and a limit-4 length check
 * before asking the editor to create and open a new file. The chosen type is kept in avatar_type.
 */
using UnityEngine;
using UnityEngine.UI;

public class makeAvatarWinNew : _WINbase
{
	public void showStart()
	{
		transform.Find("infobox/InputName/Placeholder").GetComponent<Text>().text = "装扮名";
		transform.Find("infobox/InputComment/Placeholder").GetComponent<Text>().text = GM.message[234];
		transform.Find("infobox/btnMake/tx").GetComponent<Text>().text = "制作新装扮";
		
		clearInput();
		show();
		mainController.IC.moveScene(-1);
		
		transform.Find("infobox/titlesize").GetComponent<Text>().text =	"装扮部位";
		avatar_type = 0;
		transform.Find("infobox/size1/select").gameObject.SetActive(true);
		transform.Find("infobox/size2/select").gameObject.SetActive(false);
		transform.Find("infobox/size3/select").gameObject.SetActive(false);
	}

	public override void showDone()
	{
	    mainController.IC.moveScene(16);	
	}

	public void hideStart()
	{
		hide();
	}

	public override void hideDone()
	{
	}

	private void clearInput()
	{
		transform.Find("infobox/InputName").GetComponent<InputField>().text = "";
		transform.Find("infobox/InputComment").GetComponent<InputField>().text = "";
	}

	/// <summary>
	/// An id of 0, 1 or 2 lights size1, size2 or size3; any other id clears all three but is still
	/// stored.
	/// </summary>
	public void clickType(int id)
	{
		transform.Find("infobox/size1/select").gameObject.SetActive(id == 0);
		transform.Find("infobox/size2/select").gameObject.SetActive(id == 1);
		transform.Find("infobox/size3/select").gameObject.SetActive(id == 2);
		avatar_type = id;
	}

	/// <summary>
	/// Clamps the typed number into 5 through getMapmax(), so 3 becomes 5. int.Parse throws on text
	/// that is not an integer.
	/// </summary>
	public void changeEdit(InputField inp)
	{
		int num = int.Parse(inp.text.ToString());
		if(num < 5)
		{
			num = 5;
		}
		if(num > GM.MyData.getMapmax())
		{
			Debug.Log(num);
			num = GM.MyData.getMapmax();
		}
		inp.text = num.ToString();
	}

	private void setMyInfo()
	{
		
	}

	public void clickNew()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText
		(
			ECheckText.Search,
			name+comment,
			(res, msg) =>
			{
				if(res == true)
				{
					if(new ngword(name).result == false || new ngword(comment).result == false)
					{
						mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], noop:true);		
						return;
					}

					if(TextHelper.CheckCharOutLimit(name, 4) == true)
					{
						mainController.mainMessage.view("长度限制为最多四个字", noop:true);	
						return;
					}
					

					mainController.editAvatar.setParent(makePanel);
					// An empty name becomes a fixed default; the comment is read from the field
					// again inside the callback.
					if(string.IsNullOrEmpty(name))
					{
						name = "无名装扮";
					}
					// The editor creates the file only when the connecting screen runs this
					// callback.
					GC.blackScreen.showConnecting(
					()=>{mainController.editAvatar.NewFileAndEdit(name ,transform.Find("infobox/InputComment").GetComponent<InputField>().text, avatar_type);});
				}
				else
				{
					main.View(msg);
				}
			}
		);
	}

	public void doneInputName()
	{
		if(new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result == false)
		{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], noop:true);		
		}
	}
	public void doneInputComment()
	{
		if(new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result == false)
		{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], noop:true);		
		}
	}

	public void changeInput()
	{
		transform.Find("infobox/InputName").GetComponent<InputField>().text = GM.RemoveNewLine(transform.Find("infobox/InputName").GetComponent<InputField>().text);
	}

	public GameObject makePanel;

	/// <summary>
	/// Type index chosen through clickType and passed to NewFileAndEdit.
	/// </summary>
	private int avatar_type;
}
