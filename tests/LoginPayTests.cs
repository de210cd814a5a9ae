/*
 * Drives MSDKHandler's login and TopUpList's purchase on a main built by Game, with no frame run.
 * The first test passes a login result straight to the handler's private callback. The second logs
 * in as a guest through the public entry point. The third opens the top-up list and taps a card.
 * State is shared through MSDKHandler's static fields and GM.MyData, so Game clears the open id
 * each time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MSDKHelper;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// Sign-in through MSDKHandler with the sign-in stand-in, and a top-up answered by the billing stand-in.
public class LoginPayTests
{
    // main with what the login and pay handlers touch; no frame is run, so main's start-up does not
    // run and MSDKRequest's login request is never sent
    static main Game()
    {
        TestWorld.Fresh("loginpay");
        // userOpenId is static and outlives a test; it is cleared so the expired-token test can
        // show it stays empty.
        MSDKHandler.userOpenId = "";
        var m = new GameObject("main").AddComponent<main>();
        m.blackscreen = new GameObject("blackScreen").AddComponent<blackScreen>();
        m.TestPanel = new GameObject("TestPanel").AddComponent<InputField>();
        new GameObject("MSDKRequest").AddComponent<MSDKRequest>();
        return m;
    }

    [Fact]
    public void AnExpiredTokenTakesTheFailedLoginPath()
    {
        Game();
        string failed = null;
        MSDKHandler.LoginFailed = (quit, msg) => failed = msg;
        // TokenExpire is in Unix seconds and set one minute before now, so the token is already
        // expired.
        var ret = new GCloud.MSDK.MSDKLoginRet { OpenId = "someone", TokenExpire = DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeSeconds(), ChannelId = 3 };

        // The callback is private and static, so reflection calls it with the result as the
        // sign-in SDK would deliver it.
        typeof(MSDKHandler).GetMethod("OnLoginRetEvent", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { ret });

        Assert.Equal("登录失败", failed);
        Assert.Equal("", MSDKHandler.userOpenId);
        Assert.False(GM.MyData.IsAccountLogined);
    }

    [Fact]
    public void AFreshGuestLoginGoesOnToTheGameServerLogin()
    {
        main m = Game();
        string failed = null;
        // The third argument is the failure callback; it stays unused here, so failed stays null.
        MSDKHandler.InitEventHandler(null, () => { }, (quit, msg) => failed = msg);

        MSDKHandler.Login(eLoginPlatform.ePlatform_Guest);

        Assert.Null(failed);
        Assert.True(GM.MyData.IsAccountLogined);
        Assert.Equal(eLoginPlatform.ePlatform_Guest, MSDKHandler.platform);
        // The stored open id must equal the one MSDKLogin reports for this login.
        Assert.Equal(GCloud.MSDK.MSDKLogin.GetLoginRet().OpenId, MSDKHandler.userOpenId);
        Assert.False(string.IsNullOrEmpty(MSDKHandler.userOpenKey));
        Assert.StartsWith("\r\njson:", m.TestPanel.text);
        // Clears the frame loop so that nothing this login queued runs during a later test.
        FrameLoop.Reset();
    }

    [Fact]
    public void APaymentIsAnsweredUnpaidAndGivesNoDiamonds()
    {
        main m = Game();
        m.GC = new GameObject("gameController").AddComponent<gameController>();
        m.GC.Player0 = Rewired.ReInput.players.GetPlayer(0);
        m.IC = new GameObject("inputController").AddComponent<inputController>();
        m.IC.GC = m.GC;
        m.IC.mainController = m;
        m.frontCanvas = new GameObject("frontCanvas");
        // frontCanvas gets these two paths before IC.init runs.
        TestWorld.Child(m.frontCanvas, "play/playListPanel/btngroup/scroll/Panel/btn5");
        TestWorld.Child(m.frontCanvas, "topPanel/shopPanel");
        m.IC.init();
        m.mainMessage = new GameObject("message").AddComponent<messageView>();
        m.mainMessage.comment = new GameObject("comment").AddComponent<Text>();
        CsvDataCached.CachedCsvFile<ConfigCsvData>("CSV/Config");
        var top = new GameObject("topup").AddComponent<TopUpList>();
        // Six price texts and six tips, one pair for each card.
        top.purchaseNumbers = Enumerable.Range(0, 6).Select(i => new GameObject().AddComponent<Text>()).ToArray();
        top.mpTips = Enumerable.Range(0, 6).Select(i => new GameObject()).ToArray();
        top.firstTopupPanel = new GameObject();
        top.ShowStart(null);
        // Gold is noted before the tap so it can be checked as unchanged.
        int gold = GM.MyData.gold;

        // Card 2 gets an unpaid answer: the message starts with "支付失败" and gold stays the same.
        top.ClickCard(2);

        Assert.StartsWith("支付失败", m.mainMessage.comment.text);
        Assert.Equal(gold, GM.MyData.gold);
    }
}
