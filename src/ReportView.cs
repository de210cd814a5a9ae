/*
 * Report dialog for an avatar or a map. Show stores the target id and resets the two check boxes,
 * and the check box handlers keep at least one reason ticked. ClickReport sends the ticked reasons
 * through ReportRequest, then the callback hides the dialog and shows the server's result.
 */
using LitJson;
using UnityEngine;

public class ReportView : MonoBehaviour
{
	public gameController gc;

	public GameObject imgCheckPorn;

	public GameObject imgCheckPoli;

	private string reportID;

	private bool pornographic;

	private bool political;

	private bool avatarOrMap;

	public void ClickHide()
	{
		Hide();
		gc.PlaySE(SEType.Enter);
	}

	public void Hide()
	{
		gc.PlaySE(SEType.Back);
		base.gameObject.SetActive(value: false);
	}

	public void Show(string ID, bool avatarOrMap)
	{
		reportID = ID;
		base.gameObject.SetActive(value: true);
		ResetSelection();
	}

	public void ClickReport()
	{
		SingletonBehaviour<ReportRequest>.Instance.Report(reportID, ReportReason(), ReportCallback);
	}

	private string ReportReason()
	{
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		if (imgCheckPoli.activeSelf)
		{
			list.Add("涉嫌政治敏感内容");
		}
		if (imgCheckPorn.activeSelf)
		{
			list.Add("涉嫌色情内容");
		}
		// The ticked reasons are comma-joined, political first, and closed with a full-width
		// period.
		return string.Join(",", list.ToArray()) + "。";
	}

	private void ReportCallback(string data)
	{
		Hide();
		Debug.Log(data);
		JsonData jsonData = JsonMapper.ToObject(data);
		// State 200 means success; otherwise the state code and Msg are shown together.
		if ((int)jsonData["State"] == 200)
		{
			gc.mainController.mainMessage.view("举报成功\n\n\n\u3000\u3000\u3000\u3000客服QQ: 123456789", true);
			return;
		}
		gc.mainController.mainMessage.view("请求异常,错误:" + (int)jsonData["State"] + (string)jsonData["Msg"], true);
	}

	private void ResetSelection()
	{
		imgCheckPorn.SetActive(value: false);
		// Every opening starts with only the political reason ticked.
		imgCheckPoli.SetActive(value: true);
	}

	public void ClickCheckBox(bool pornOrPoli)
	{
		if (pornOrPoli)
		{
			// A box can be unticked only while the other one is ticked, and ticking is always
			// allowed. Example: with only political ticked, clicking political changes nothing.
			if (!imgCheckPorn.activeSelf || imgCheckPoli.activeSelf)
			{
				imgCheckPorn.SetActive(!imgCheckPorn.activeSelf);
			}
		}
		else if (imgCheckPorn.activeSelf || !imgCheckPoli.activeSelf)
		{
			imgCheckPoli.SetActive(!imgCheckPoli.activeSelf);
		}
	}

	[ContextMenu("测试")]
	public void Test()
	{
	}
}
