using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main message box: a text with one OK button. A message of several pages shows them one
/// after another, and the callback runs when the last one is closed. Tutorials and one-time news
/// are shown once per key (kept in PlayerPrefs). Views put on the view stack open in the order
/// they were asked for, each once no dialogue is up.
/// </summary>
public class messageView : MonoBehaviour
{
    public delegate void dialogCallback(bool a);

    public Text comment;

    private gameController GC;
    private messageView.dialogCallback savedCallback;
    private string[] pages;
    private int nowPage;
    private bool tempPlaying;
    private List<System.Action> viewStack = new List<System.Action>();
    private bool stackRunning;

    public void view(messageView.dialogCallback Callback, string s)
    {
        viewPages(Callback, new string[] { s });
    }

    /// <summary>
    /// noop: the box only tells something, nothing runs when it is closed.
    /// </summary>
    public void view(string s, bool noop = true)
    {
        viewPages((bool a) => { }, new string[] { s });
    }

    public void viewTutrial(string key, params string[] messages)
    {
        viewTutrial(new string[0], key, messages);
    }

    /// <summary>
    /// Shown once for each key, and only once every key in needs has been shown.
    /// </summary>
    public void viewTutrial(string[] needs, string key, params string[] messages)
    {
        foreach (string need in needs)
        {
            if (PlayerPrefs.GetInt("msg_" + need, 0) == 0)
            {
                return;
            }
        }
        if (PlayerPrefs.GetInt("msg_" + key, 0) == 1)
        {
            return;
        }
        PlayerPrefs.SetInt("msg_" + key, 1);
        viewOrStack(() => viewPages((bool a) => { }, messages));
    }

    public void viewNews(messageView.dialogCallback Callback, string[] messages)
    {
        viewOrStack(() => viewPages(Callback, messages));
    }

    /// <summary>
    /// One-time news: a key already shown goes straight to the callback.
    /// </summary>
    public void viewNews(messageView.dialogCallback Callback, string key, string[] messages)
    {
        if (PlayerPrefs.GetInt("msg_" + key, 0) == 1)
        {
            Callback(true);
            return;
        }
        PlayerPrefs.SetInt("msg_" + key, 1);
        viewNews(Callback, messages);
    }

    /// <summary>
    /// The play-time notice of the age check.
    /// </summary>
    public void chineseArrView(messageView.dialogCallback Callback, string s)
    {
        viewOrStack(() => viewPages(Callback, new string[] { s }));
    }

    public void AddViewStack(System.Action View)
    {
        viewStack.Add(View);
        if (!stackRunning)
        {
            stackRunning = true;
            findGC().StartCoroutine(runViewStack());
        }
    }

    private IEnumerator runViewStack()
    {
        while (viewStack.Count > 0)
        {
            yield return new WaitWhile(() => GC.dialogueON);
            System.Action next = viewStack[0];
            viewStack.RemoveAt(0);
            next();
        }
        stackRunning = false;
    }

    private void viewOrStack(System.Action View)
    {
        if (findGC().dialogueON)
        {
            AddViewStack(View);
        }
        else
        {
            View();
        }
    }

    private gameController findGC()
    {
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        return GC;
    }

    private void viewPages(messageView.dialogCallback Callback, string[] messages)
    {
        findGC();
        savedCallback = Callback;
        pages = messages;
        nowPage = 0;
        // Keeps nowPlaying to give it back on close; the text stays in comment after closing.
        tempPlaying = GC.nowPlaying;
        GC.nowPlaying = false;
        GC.dialogueON = true;
        comment.text = pages[0];
        gameObject.SetActive(true);
    }

    public void clickOK()
    {
        GC.PlaySE(SEType.Enter);
        nowPage++;
        if (nowPage < pages.Length)
        {
            comment.text = pages[nowPage];
            return;
        }
        gameObject.SetActive(false);
        GC.dialogueEndDelay();
        GC.nowPlaying = tempPlaying;
        savedCallback(true);
    }
}
