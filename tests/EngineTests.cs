/*
 * Checks timeUtil's day number, SingletonBehaviour across a scene load, and floorTX's fading
 * banner, driving the frame-based checks through FrameLoop after a reset so objects from earlier
 * tests do not run.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EngineTests
{
    // main.Start resets the daily counter when timeUtil's day number changes: it must turn at midnight
    [Fact]
    public void DayCountTurnsAtMidnight()
    {
        // The last second of one day and the first second of the next must give day numbers one
        // apart.
        Assert.Equal(19000, timeUtil.getDays(new DateTime(2022, 1, 8, 23, 59, 59)));
        Assert.Equal(19001, timeUtil.getDays(new DateTime(2022, 1, 9, 0, 0, 0)));
    }

    public class Service : SingletonBehaviour<Service> { }

    [Fact]
    public void SecondSingletonDestroysItselfAndTheFirstOutlivesASceneLoad()
    {
        FrameLoop.Reset();
        var first = new GameObject("a").AddComponent<Service>();
        var second = new GameObject("b").AddComponent<Service>();
        // One frame runs the second component's start-up, which destroys it; Unity's overloaded ==
        // then reports it as null.
        FrameLoop.Step();
        Assert.Same(first, Service.Instance);
        Assert.True(second == null);

        SceneManager.LoadScene("dungeon");
        FrameLoop.Step();
        Assert.Same(first, Service.Instance);
        Assert.True(first != null);
    }

    // floorTX's banner: waits 0.8 s, fades in 0.8 s, holds 2.2 s, fades out 1.4 s, then destroys itself
    [Fact]
    public void FloorBannerRunsItsTimelineAndGoes()
    {
        FrameLoop.Reset();
        var go = new GameObject("floorTX");
        var group = go.AddComponent<CanvasGroup>();
        foreach (var n in new[] { "Text", "deathText" })
            new GameObject(n).AddComponent<Text>().transform.SetParent(go.transform);
        go.AddComponent<floorTX>().setPosition(3);
        Assert.Equal("B3", go.transform.Find("Text").GetComponent<Text>().text);

        // At 0.7 s the 0.8 s wait is not over. Adding 3.0 s gives 3.7 s, inside the hold (1.6 to
        // 3.8 s). Adding 1.3 s gives 5.0 s, inside the fade-out (3.8 to 5.2 s). Adding 0.5 s gives
        // 5.5 s, past the end, so the object is gone.
        FrameLoop.Run(0.7f);
        Assert.Equal(0f, group.alpha);
        FrameLoop.Run(3.0f);
        Assert.Equal(1f, group.alpha);
        FrameLoop.Run(1.3f);
        Assert.True(go != null && group.alpha > 0f && group.alpha < 1f);
        FrameLoop.Run(0.5f);
        Assert.True(go == null);
    }
}
