/*
 * Tests for the payment, sharing and analytics wrappers, checked through the strings that
 * `AndroidActivity.Calls` records for each native call and the callbacks that `Rec` records for
 * each listener. Each test starts from a fresh world so the recorded calls and the singletons'
 * listeners begin empty. Result callbacks are driven by passing JSON or numeric strings straight
 * to the managers' result methods.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Com.Calvalin.Unity.Plugin;
using SimpleJson;
using UnityEngine;
using Xunit;

public class PluginTests
{
    /// <summary>
    /// Records each callback's name in the order it arrives, and keeps only the latest `Trade`, so
    /// assertions can check both the sequence and the last payload.
    /// </summary>
    class Rec : PayManager.PayResultListener, WechatShare.WechatShareResultListener
    {
        public readonly List<string> Got = new List<string>();
        public PayManager.Trade T;
        public void PaySuccess(PayManager.Trade t) { Got.Add("PaySuccess"); T = t; }
        public void PayCancel(PayManager.Trade t) { Got.Add("PayCancel"); T = t; }
        public void PayFail(PayManager.Trade t) { Got.Add("PayFail"); T = t; }
        public void ShareSuccess(int t) => Got.Add("ShareSuccess" + t);
        public void ShareCancel(int t) => Got.Add("ShareCancel" + t);
        public void ShareFail(int t) => Got.Add("ShareFail" + t);
    }

    /// <summary>
    /// Returns the live list rather than a copy, so calls made later in the test show up in it.
    /// </summary>
    static List<string> Calls()
    {
        World.Build();
        AndroidActivity.Calls.Clear();
        return AndroidActivity.Calls;
    }

    [Fact]
    public void J19_PayReachesActivityAndEachListenerHearsUnpaidOnce()
    {
        var calls = Calls();
        var pm = PayManager.Instance;
        Rec a = new Rec(), b = new Rec();
        pm.AddPayResultListener(a);
        // Adding the same listener twice must still produce a single notification per result.
        pm.AddPayResultListener(a);
        pm.AddPayResultListener(b);
        // With no real payment behind the call, the test expects the request to be forwarded and
        // then reported at once as a failure.
        pm.Pay("p1", null, null, "6", "T1", PayManager.ALIPAY_CLIENT, null, "x", null);
        Assert.Equal("Receiver", pm.gameObject.name);
        // Null arguments appear as empty text and `ALIPAY_CLIENT` appears as channel 2.
        Assert.Equal(new[] { "mgrPay(p1, , , 6, T1, 2, , x, )" }, calls);
        Assert.Equal(new[] { "PayFail" }, a.Got);
        Assert.Equal(new[] { "PayFail" }, b.Got);
        var t = a.T;
        // A null product name comes back as "" and the failed trade has state 3 with reason "not
        // paid".
        Assert.Equal(("p1", "", "6", "T1", 2, 3, "not paid", "x"), (t.ProductId, t.ProductName, t.Price, t.OutTradeNo, t.PayChannel, t.State, t.Reason, t.Extra));
        // The creation time must be larger than any `int`, so it has to be held as a long.
        Assert.True(t.CreateTime > int.MaxValue);
    }

    [Fact]
    public void J19_SettingsPostsAndResultsRules()
    {
        var calls = Calls();
        var pm = PayManager.Instance;
        Rec a = new Rec(), gone = new Rec();
        pm.AddPayResultListener(a);
        pm.AddPayResultListener(gone);
        pm.RemovePayResultListener(gone);
        // A null first argument must post nothing; only the second call appears in the expected
        // list.
        pm.SetAliConfig(null, "s", "k");
        pm.SetAliConfig("p", "s", "k");
        pm.SetCheckInterval(30);
        pm.SetPayTimeout(60);
        // As with `PostTradeFail(null)`, a null trade number sends nothing to the activity.
        pm.PostTrade(null);
        pm.PostTrade("T1");
        pm.PostTradeFail(null);
        pm.PostTradeFail("T2");
        Assert.Equal(new[] { "setAlipayConfig(p, s, k)", "setCheckInterval(30)", "setPayTimeout(60)", "postTrade(T1)", "postTradeFail(T2)" }, calls);
        pm.PaySuccess("{\"tradeNo\":\"n\",\"state\":1,\"notifyTimes\":4,\"receipt\":\"r\",\"productDesc\":\"d\"}");
        Assert.Equal(("n", 1, 4, "r", "d"), (a.T.TradeNo, a.T.State, a.T.NotifyTimes, a.T.Receipt, a.T.ProductDesc));
        pm.PayCancel("{}");
        // Fields missing from the JSON leave their defaults: null for text, 0 for state.
        Assert.Equal((null, 0), (a.T.TradeNo, a.T.State));
        Assert.Equal(new[] { "PaySuccess", "PayCancel" }, a.Got);
        Assert.Empty(gone.Got);
    }

    [Fact]
    public void J20_ShareReachesActivityAndEachListenerHearsOnce()
    {
        var calls = Calls();
        var ws = WechatShare.Instance;
        Rec a = new Rec(), b = new Rec();
        ws.AddShareResultListener(a);
        ws.AddShareResultListener(a);
        ws.AddShareResultListener(b);
        ws.RegisterApp("wx1");
        // A null thumbnail is sent as "thumb.png", and the timeline scene is sent as 1 while the
        // session scene is sent as 0.
        ws.SharePic("a.png", null, null, null, WechatShare.Scene.WxSceneTimeline);
        ws.ShareWebpage(null, "t", "d", "th.png", WechatShare.Scene.WxSceneSession);
        Assert.Equal("Receiver", ws.gameObject.name);
        Assert.Equal(new[] { "sharePic(a.png, , , thumb.png, 1)", "shareWebpage(, t, d, th.png, 0)" }, calls);
        // Each share call is reported straight back as a failure, with 2 for the picture and 3 for
        // the webpage.
        Assert.Equal(new[] { "ShareFail2", "ShareFail3" }, a.Got);
        Assert.Equal(a.Got, b.Got);
    }

    [Fact]
    public void J20_ReceiverReusedAndResultsParsedNonNumericTellsNoOne()
    {
        World.Build();
        // A `GameObject` that already carries the receiver name is reused by the singleton rather
        // than replaced.
        var receiver = new GameObject("Receiver");
        var ws = WechatShare.Instance;
        Assert.Same(receiver, ws.gameObject);
        Rec a = new Rec(), gone = new Rec();
        ws.AddShareResultListener(a);
        ws.AddShareResultListener(gone);
        ws.RemoveShareResultListener(gone);
        ws.ShareSuccess("2");
        ws.ShareCancel("3");
        // A non-numeric result throws `FormatException`, and the unchanged `a.Got` shows that no
        // listener heard it.
        Assert.Throws<FormatException>(() => ws.ShareSuccess("pic"));
        Assert.Equal(new[] { "ShareSuccess2", "ShareCancel3" }, a.Got);
        Assert.Empty(gone.Got);
    }

    [Fact]
    public void J21_RoundStartReportsLevelToAnalytics()
    {
        var calls = Calls();
        GameManager.Instance.RestartGame();
        Assert.Equal(new[] { "startLevel(1)" }, calls);
    }

    [Fact]
    public void J21_EventsAsJsonAndNullIdsIgnored()
    {
        var calls = Calls();
        var an = CalvalinAnalysis.Instance;
        // Every call with a null id or name must be dropped before it reaches the activity.
        an.OnEvent(null, null);
        an.OnImportantEvent(null, null);
        an.StartLevel(null);
        an.FinishLevel(null);
        an.FailLevel(null);
        an.Pay(1, null, 1, 1, 1);
        an.Buy(null, 1, 1);
        an.Use(null, 1, 1);
        an.bonus(null, 1, 1, 1);
        Assert.Empty(calls);
        // The empty key is left out, a null value is written as "", and the number is written as a
        // quoted string.
        an.OnEvent("e", new Dictionary<string, object> { [""] = 1, ["k"] = null, ["n"] = 5 });
        // Null parameters still send an empty JSON object.
        an.OnImportantEvent("v", null);
        an.FinishLevel("2");
        an.Pay(6, "coins", 1, 6, 2);
        an.Buy("s", 2, 3);
        an.Use("s", 1, 3);
        an.bonus("s", 1, 0, 4);
        Assert.Equal(new[] { "onEvent(e, {\"k\":\"\",\"n\":\"5\"})", "onImportantEvent(v, {})", "finishLevel(2)", "pay(6, coins, 1, 6, 2)",
            "buy(s, 2, 3)", "use(s, 1, 3)", "bonus(s, 1, 0, 4)" }, calls);
    }

    [Fact]
    public void J22_JsonWrittenByAnalyticsAndReadIntoTrade()
    {
        var calls = Calls();
        // This string covers a quote, a backslash, a newline, a control character and a non-ASCII
        // letter.
        var s = "a\"b\\c\n\u0001é";
        CalvalinAnalysis.Instance.OnEvent("e", new Dictionary<string, object> { ["q"] = s });
        Assert.Equal("onEvent(e, {\"q\":\"a\\\"b\\\\c\\n\\u0001é\"})", calls[0]);
        // `[11..^1]` cuts off the 11 characters of "onEvent(e, " and the closing parenthesis,
        // leaving only the JSON so it can be parsed back to the same string.
        Assert.Equal(s, (string)JsonNode.FromJson(calls[0][11..^1])["q"]);
        var a = new Rec();
        PayManager.Instance.AddPayResultListener(a);
        // The state is given as a string, the time as 5000000000 (beyond `int`), the price as a
        // number, `tradeNo` as null, and "x" is an unknown key holding nested values.
        PayManager.Instance.PayCancel("{\"productId\":\"p\\\"1\\u0041\", \"state\":\"2\", \"createTime\":5000000000, \"price\":6.5, \"tradeNo\":null, \"x\":[1,{}]}");
        var t = a.T;
        // The quoted "2" becomes state 2, the price is kept as the text "6.5", the JSON null gives
        // a null string, and the unknown key is skipped.
        Assert.Equal(("p\"1A", 2, 5000000000L, "6.5", (string)null, (string)null), (t.ProductId, t.State, t.CreateTime, t.Price, t.TradeNo, t.Reason));
        Assert.Null(JsonNode.FromJson("[1]")["a"]);
        // A trailing comma inside an object is rejected.
        Assert.Throws<FormatException>(() => JsonNode.FromJson("{\"a\":1,}"));
    }

    [Fact]
    public void J23_DeviceIdStableAndOffersFoundOnceRegistered()
    {
        EngineHost.Reset();
        // Clearing the cached static makes `Instance` return null until a scene is built again.
        DataTests.Unset(typeof(RechargeInfoHolder), "_instance");
        Assert.Null(RechargeInfoHolder.Instance);
        World.Build();
        var o = RechargeInfoHolder.Instance;
        Assert.Equal(("coins100", 6f, 100, "001"), (o.Name[0], o.Price[0], o.Coin[0], o.Code[0]));
        // Later reads return the same holder; the device id must be non-empty and identical across
        // reads.
        Assert.Same(o, RechargeInfoHolder.Instance);
        var id = Setting.DeviceUID;
        Assert.False(string.IsNullOrEmpty(id));
        Assert.Equal(id, Setting.DeviceUID);
    }
}
