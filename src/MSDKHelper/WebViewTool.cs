/*
 * Opens a URL in the MSDK web view and records whether news triggered it.
 */
using GCloud.MSDK;
using UnityEngine;
using UnityEngine.UI;

namespace MSDKHelper
{
    class WebViewTool
    {
        public static bool IsLastUrlFromNews { get; set; }
        public static void OpenUrl(string url, bool triggeredByNews = false)
        {
            MSDKWebView.OpenUrl(url);
            // Every call overwrites the flag, so a call without the news argument clears it.
            IsLastUrlFromNews = triggeredByNews;
        }
    }
}
