/*
 * Shows the current user's profile window with avatar, a read-only display name, the share link or
 * id, and play statistics. showStart fills everything and shows the window, but only when the list
 * panel is not in select mode. While the window's scene is active, Update closes it on several
 * cancel inputs. clickOK checks the name first with a remote text check and then with a word
 * filter. It saves and hides only if both pass. The name field holds a truncated copy of the
 * stored name, and checkNameChange maps that copy back to the full name.
 */
using UnityEngine.UI;
using UnityEngine;

public class makeWinUser : _WINbase
{
    public makeListPanel makeListPanelRef;
    public GameObject makeListPanel;

    public RawImage imgAvatar;

    private dungeonCard card;
    private int sizeid;

    public void showStart()
    {
        // The avatar loads asynchronously, so the image may appear after the window is already
        // shown; with no avatar URL it stays hidden.
        if (!string.IsNullOrEmpty(MSDKHelper.MSDKHandler.userAvatar))
        {
            SingletonBehaviour<MarketRequest>.Instance.GetImage(MSDKHelper.MSDKHandler.userAvatar, (img) =>
            {
                imgAvatar.gameObject.SetActive(true);
                imgAvatar.texture = img;
            });
        }
        else
        {
            imgAvatar.gameObject.SetActive(false);
        }

        // In select mode nothing is filled and the window is not shown.
        if (!makeListPanelRef.selectMode) {
            transform.Find("infobox/name/Placeholder").GetComponent<Text>().text = GM.message[246];
            InputField nameField = transform.Find("infobox/name").GetComponent<InputField>();
            // Unity's Component-to-bool conversion is false when the component is missing or
            // destroyed.
            if (nameField)
            {
                // Editing is disabled here; the field shows the stored name passed through
                // SplitNameByUTF8, or a fixed fallback text when no name is stored.
                nameField.interactable = false;
                string userName = string.IsNullOrEmpty(GM.MyData.userName) ? "获取昵称失败，请尝试重新登录" : GM.MyData.userName;
                nameField.text = SplitNameByUTF8(userName);
            }
            // Under CHINESEREVIEW the raw id is shown instead of the share URL built from it.
            if (GM.CHINESEREVIEW) {
                transform.Find ("infobox/ShareGroup/urltx").GetComponent<Text> ().text = GM.MyData.GetMyId ();
            } else {
                transform.Find ("infobox/ShareGroup/urltx").GetComponent<Text> ().text = apiController.getShareUrlFromUserId (GM.MyData.GetMyId ());
            }
            transform.Find ("infobox/titleUrl").GetComponent<Text> ().text ="你的足迹";
            transform.Find("infobox/btnOK/tx").GetComponent<Text>().text = GM.message[(int)GM.messageCode.OK_COMMENT];
            transform.Find("infobox/id/tx").GetComponent<Text>().text = GM.MyData.GetMyId();

            setData();
            show();
            mainController.IC.moveScene(-1);
            // Scene 12 matches showDone's moveScene(12) and the scene check in Update.
            sceneID = 12;
        }
    }

    // 获取字符串实际长度
    // 不超过30返回原有字符串
    // 大于30就截断并在结束加上"..."
    private string SplitNameByUTF8(string temp)
    {
        // Counts 2 units for any character whose UTF-8 encoding is longer than one byte and 1 unit
        // otherwise, and keeps characters while the total stays at or below 30. Example: 31 ASCII
        // characters give the first 30 plus "..."; sixteen two-unit characters give fifteen plus
        // "..." because the sixteenth brings the total to 32.
        string _retString = "";
        int byteLen = 0;
        bool bAllConstain = false;
        for (int i = 0; i < temp.Length; i++)
        {
            string chrString = temp.Substring(i, 1);
            int charLen = System.Text.Encoding.UTF8.GetByteCount(chrString);
            Debug.Log("字节数=" + charLen);
            if (charLen > 1)
            {
                byteLen += 2;
            }
            else
            {
                byteLen += 1;
            }

            if (byteLen <= 30)
            {
                _retString = _retString + chrString;
            }
            else
            {
                bAllConstain = true;
                break;
            }
        }
        if (bAllConstain)
        {
            _retString = _retString + "...";
        }
        return _retString;
    }

    void Update()
    {
        if (!GC.dialogueON && !GM.blackScreenON) {
            // Cancel keys only act while this window's scene is current and the name field is not
            // being typed in.
            if (sceneID == inputController.scene && !transform.Find ("infobox/name").GetComponent<InputField> ().isFocused) {
                // Escape, Z, either Shift, the right mouse button, or the DEFENCE or CANCEL
                // buttons close the window.
                if (Input.GetKeyUp (KeyCode.Escape) || GC.Player0.GetButtonUp ("DEFENCE") || GC.Player0.GetButtonUp ("CANCEL") || Input.GetKeyUp (KeyCode.Z) || Input.GetKeyUp (KeyCode.RightShift) || Input.GetKeyUp (KeyCode.LeftShift) || Input.GetMouseButtonUp (1)) {
                    if (!transform.Find ("infobox/name").GetComponent<InputField> ().isFocused) {
                        hide ();
                    } else {
                        transform.Find ("infobox/name").GetComponent<InputField> ().DeactivateInputField ();
                        mainController.IC.moveCursor ();
                    }

                }
            }

        }
        // MyUpdate runs every frame, even while a dialogue or black screen blocks the keys above.
        MyUpdate();
    }
    /// <summary>
    /// Copies save counters into the labels: index 1 play, 4 death, 5 clear, 2 mine, 3 mon, 6
    /// bigmine, 7 mineGold, 8 gold; nuku shows step plus stepPower.
    /// </summary>
    void setData()
    {
        transform.Find("infobox/StatisticsGroup/play/tx").GetComponent<Text>().text = GM.MyData.counter[1].ToString();
        transform.Find("infobox/StatisticsGroup/death/tx").GetComponent<Text>().text = GM.MyData.counter[4].ToString();
        transform.Find("infobox/StatisticsGroup/clear/tx").GetComponent<Text>().text = GM.MyData.counter[5].ToString();
        transform.Find("infobox/StatisticsGroup/mine/tx").GetComponent<Text>().text = GM.MyData.counter[2].ToString();
        transform.Find("infobox/StatisticsGroup/mon/tx").GetComponent<Text>().text = GM.MyData.counter[3].ToString();
        transform.Find("infobox/StatisticsGroup/nuku/tx").GetComponent<Text>().text = (GM.MyData.step + GM.MyData.stepPower).ToString();

        transform.Find("infobox/StatisticsGroup/bigmine/tx").GetComponent<Text>().text = GM.MyData.counter[6].ToString();
        transform.Find("infobox/StatisticsGroup/mineGold/tx").GetComponent<Text>().text = GM.MyData.counter[7].ToString();
        transform.Find("infobox/StatisticsGroup/gold/tx").GetComponent<Text>().text = GM.MyData.counter[8].ToString();
    }

    public override void showDone()
    {
        mainController.IC.moveScene(12);
        // Once showing finishes, the controller cursor starts on the OK button.
        mainController.IC.moveCursor(this.transform.Find("infobox/btnOK").GetComponent<controllerButton>());
    }

    public void hideStart()
    {
        hide();
    }

    public override void hideDone()
    {
        mainController.IC.moveLastScene();
    }

    public void clickShare()
    {
        share.openMyDungeonList();
    }

    public void clickURL()
    {
        UnityEngine.Application.OpenURL(apiController.getShareUrlFromUserId(GM.MyData.GetMyId()));
    }

    public void clickOK()
    {
        // The window hides and the data is saved only if the name passes both checks; otherwise it
        // stays open with a message.
        checkNameChange(() =>
        {
            hide();
            main.Instance.saveMydata();
        });
    }

    public void clickTipOff()
    {
        mainController.mainMessage.view("举报成功",true);
    }

    private void checkNameChange(System.Action successCallback)
    {
        string name = transform.Find("infobox/name").GetComponent<InputField>().text;
        // If the field still shows the truncated stored name, the full stored name is used
        // instead, so an unchanged long name is neither saved truncated nor treated as changed.
        if (!string.IsNullOrEmpty(GM.MyData.userName) && name == SplitNameByUTF8(GM.MyData.userName)) name = GM.MyData.userName;

        /* セキュリティチェック */
        SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText(ECheckText.Search, name, (res, msg) =>
        {
            // A failed remote check shows its message and never calls successCallback.
            if (res)
            {
                /* ..NGワードチェック */
                if (new ngword(name).result)
                {
                    // An unchanged name skips the save here and reports success at once; a new
                    // name is stored and saved before success is reported.
                    if (GM.MyData.userName == name)
                    {
                        successCallback();
                        return;
                    }
                    GM.MyData.userName = name;
                    mainController.saveMydata();
                    successCallback();
                }
                else
                {
                    // A name rejected by the word filter shows the warning and leaves the window
                    // open.
                    mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
                }
            }
            else
            {
                main.View(msg);
            }
        });
    }
    public void clickUrlText()
    {
        mainController.copyClipBoard (apiController.getShareUrlFromUserId (GM.MyData.GetMyId ()));
    }
    public void clickIDText()
    {
        // The copied id is prefixed with "@".
        mainController.copyClipBoard ("@"+GM.MyData.GetMyId ());
    }

    public void changeInput()
    {
        // Strips newlines from the name field's text through GM.RemoveNewLine.
        this.transform.Find("infobox/name").GetComponent<InputField>().text = GM.RemoveNewLine(this.transform.Find("infobox/name").GetComponent<InputField>().text);
    }

    public void focusInputField()
    {
        // Toggles focus; leaving the field hands the controller cursor back to the window.
        if (this.transform.Find("infobox/name").GetComponent<InputField>().isFocused) {
            this.transform.Find("infobox/name").GetComponent<InputField>().DeactivateInputField();
            mainController.IC.moveCursor();
        } else {
             this.transform.Find("infobox/name").GetComponent<InputField>().ActivateInputField();
        }
    }
}
