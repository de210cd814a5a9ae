using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The player's mail on the top screen. GetMails asks the server for the list (a JSON array of
/// objects with id, kind and message) and lights the badge while any mail is there.
/// </summary>
public class MailBox : RequestBase<MailBox>
{
    public static string URL_GetMails => $"{URLPrefix}/SysApi/GetGamerMails?gamerid={RequestToken}";

    public GameObject tips;
    public List<mail> mails = new List<mail>();

    public void GetMails()
    {
        StartCoroutine(GetRequest(URL_GetMails, (string data) =>
        {
            JsonData list = JsonMapper.ToObject(data);
            mails.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                mails.Add(new mail((int)list[i]["id"], (int)list[i]["kind"], (string)list[i]["message"]));
            }
            tips.SetActive(mails.Count > 0);
        }, null, false, false));
    }
}
