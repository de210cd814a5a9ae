using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// LeanTween's tweens moved by the frame loop: the loading panel's cover and uncover, chained through setOnComplete.
public class TweenTests
{
    [Fact]
    public void LoadingPanelCoversEasesOpenAndCallsBackAtEachEnd()
    {
        FrameLoop.Reset();
        GM.ScreenWidth = 1920;
        GM.ScreenHeight = 1080;
        var root = new GameObject("loading");
        Child(root, "load");
        var mask = Child(root, "mask");
        var panel = Child(mask, "panel");
        panel.AddComponent<Image>();
        foreach (var name in new[] { "kuru", "help", "bqm", "percent" }) Child(panel, name);
        var gc = new GameObject("gameController");
        gc.SetActive(false);
        var loading = root.AddComponent<loadingPanel>();
        loading.GC = gc.AddComponent<gameController>();
        RectTransform maskRect = mask.GetComponent<RectTransform>();
        bool shown = false, hidden = false;

        loading.show(() => shown = true, 1.5f);
        FrameLoop.RunFrames(24);
        Assert.False(shown);
        Assert.InRange(maskRect.sizeDelta.x, 100f, 1000f); // easeInCubic: an eighth of the way at half time
        FrameLoop.RunFrames(30);
        Assert.True(shown);
        Assert.Equal(2423.2f, maskRect.sizeDelta.x, 1);
        Assert.True(GM.transitLock);

        loading.hide(() => hidden = true);
        FrameLoop.Run(1.0f); // the uncover starts 1.5 s after the show and takes 0.8 s
        Assert.False(hidden);
        Assert.InRange(maskRect.sizeDelta.x, 1f, 2400f);
        FrameLoop.Run(0.6f);
        Assert.True(hidden);
        Assert.Equal(0f, maskRect.sizeDelta.x);
        Assert.False(root.activeSelf);
        Assert.False(GM.transitLock);
    }
}
