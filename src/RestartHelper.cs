/*
 * Restarts the login flow. Restart stores whether to quit and the message, then starts a
 * coroutine. When quitting, the coroutine destroys the controllers object and waits for scene 0 to
 * reload. It then marks MSDK as logged out, ends play on HealthyPlayRequest and shows the login
 * start panel. The message is shown directly only when not quitting; when quitting, IsHaveMsg and
 * Msg keep it for other code to read.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartHelper : SingletonBehaviour<RestartHelper>
{
    public bool IsHaveMsg { get; set; }
    public bool IsSkipAutologin { get; set; }
    public string Msg { get; set; }

    public void Restart(bool quit, string msg)
    {
        IsHaveMsg = quit;
        IsSkipAutologin = quit;
        Msg = msg;
        StartCoroutine(IE_HandleLoginFailed(quit));
    }

    private IEnumerator IE_HandleLoginFailed(bool quit)
    {
        if (quit)
        {
            Destroy(GameObject.Find("controllers"));
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(0);
            // Waits for the load to finish, so the code below runs against the reloaded scene.
            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }
        MSDKHelper.MSDKHandler.IsLoggedIn = false;
        SingletonBehaviour<HealthyPlayRequest>.Instance.EndPlay();
        main.Instance.topPanel.msdk_login.showStart();
        if (!quit && !string.IsNullOrEmpty(Msg))
        {
            main.View(Msg);
        }
    }
    [ContextMenu("重启")]
    public void TestRestart()
    {
        Restart(true, "测试重启");
    }
}
