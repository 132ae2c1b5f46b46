/*
 * Drives the game from standard input. It builds the scene, steps one frame, restarts a round, and
 * registers pay and share listeners that print their results. It then reads commands one line at a
 * time. Each line is trimmed and split on spaces. Blank lines and lines starting with # are
 * skipped, and every other line is echoed with "> " and dispatched on its first word. After setup,
 * game time advances only in "wait", which steps the engine in fixed 1/60 s frames.
 */
using System;
using System.Globalization;
using Assets.Scripts;
using Com.Calvalin.Unity.Plugin;
using UnityEngine;

/// <summary>
/// The start: builds the scene, starts a round as the menu does, then turns input lines into frames, touches and
/// button presses.
/// </summary>
public static class Program
{
    /// <summary>
    /// Prints each pay outcome on one line, with every field of the trade.
    /// </summary>
    private class PayListener : PayManager.PayResultListener
    {
        public void PaySuccess(PayManager.Trade t) { Print("pay success", t); }
        public void PayCancel(PayManager.Trade t) { Print("pay cancel", t); }
        public void PayFail(PayManager.Trade t) { Print("pay fail", t); }

        private static void Print(string what, PayManager.Trade t)
        {
            Console.WriteLine($"{what}: product={t.ProductId} name={t.ProductName} price={t.Price} trade={t.OutTradeNo} state={t.State} reason={t.Reason}");
        }
    }

    /// <summary>
    /// Prints each share outcome together with the share type it reports.
    /// </summary>
    private class ShareListener : WechatShare.WechatShareResultListener
    {
        public void ShareSuccess(int type) { Console.WriteLine("share success: type " + type); }
        public void ShareCancel(int type) { Console.WriteLine("share cancel: type " + type); }
        public void ShareFail(int type) { Console.WriteLine("share fail: type " + type); }
    }

    public static void Main()
    {
        var gm = Scene.Build();
        Console.WriteLine("device " + Setting.DeviceUID + ", offers " + (RechargeInfoHolder.Instance ? RechargeInfoHolder.Instance.Name.Count : 0));
        EngineHost.Step(1 / 60f);
        gm.RestartGame();
        Console.WriteLine("games played " + ForeverDataHolder.ForeverData.GameTimes);
        PayManager.Instance.AddPayResultListener(new PayListener());
        WechatShare.Instance.AddShareResultListener(new ShareListener());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            switch (a[0])
            {
                case "seed":
                    UnityEngine.Random.seed = int.Parse(a[1]);
                    break;
                case "wait":
                    // Seconds become whole frames at 60 per second, and the fraction is dropped:
                    // "wait 1.5" gives 90 frames, while "wait 0.01" gives 0 and steps nothing. The
                    // invariant culture makes "1.5" parse the same on any locale.
                    int frames = (int)(float.Parse(a[1], CultureInfo.InvariantCulture) * 60);
                    for (int i = 1; i <= frames; i++)
                    {
                        EngineHost.Step(1 / 60f);
                        // Status prints after every 60th frame and after the last one, so 90
                        // frames print at frame 60 and at frame 90.
                        if (i % 60 == 0 || i == frames) Status(gm);
                    }
                    break;
                case "press":
                    var cam = UICamera.currentCamera;
                    // Press coordinates are offsets from the screen centre, so "press 0 0" touches
                    // the middle of the camera's pixel area.
                    UICamera.lastTouchPosition = new Vector2(float.Parse(a[1]) + cam.pixelWidth / 2, float.Parse(a[2]) + cam.pixelHeight / 2);
                    // The button stays held across waits until a "release" line clears it.
                    Input.SetKey(KeyCode.Mouse0, true);
                    break;
                case "release":
                    Input.SetKey(KeyCode.Mouse0, false);
                    break;
                case "superatk":
                    gm.TryUseSuperAtk();
                    break;
                case "revive":
                    var panel = GameObject.Find("RevivePanel");
                    // When no RevivePanel object exists, the command does nothing.
                    if (panel) panel.GetComponent<RevivePanel>().Revive();
                    break;
                case "pay":
                    // The trade number comes from the frame count, so pays issued between the same
                    // two steps share it.
                    PayManager.Instance.Pay(a[1], a[2], null, a[3], "T" + Time.frameCount, PayManager.ALIPAY_CLIENT, null, null, null);
                    break;
                case "share":
                    // "pic" shares a picture to the session scene; any other second word shares a
                    // webpage to the timeline.
                    if (a[1] == "pic") WechatShare.Instance.SharePic(a[2], a[3], null, null, WechatShare.Scene.WxSceneSession);
                    else WechatShare.Instance.ShareWebpage(a[2], a[3], null, null, WechatShare.Scene.WxSceneTimeline);
                    break;
            }
        }
    }

    /// <summary>
    /// Prints one status line from the manager, the UI pads and RoundData.
    /// </summary>
    private static void Status(GameManager gm)
    {
        var ui = GameUI.Instance;
        var p = gm.MyPlayer;
        // FindAll(e => e) drops enemy entries whose objects are destroyed, using Unity's bool
        // conversion, before Id and Position are read.
        Console.WriteLine($"t={Time.time:F1} level={RoundData.Level} wave={gm.Wave} period={RoundData.LevelPeriod} enemies={string.Join(" ", gm.EnemyCharacters.FindAll(e => e).ConvertAll(e => e.Id + "@" + e.Position))}"
            + $" items={string.Join(" ", Array.ConvertAll(gm.GameContainer.GetComponentsInChildren<PickableItem>(), i => i.ContentId + "@" + i.GetComponent<InGameObject>().Position))}"
            + $" hp={ui.HpBar.Hp}/{ui.HpBar.Max} pos={(p ? p.Position.ToString() : "-")} score={RoundData.Score} kills={ui.KillCountPad.Kills}"
            + $" night={gm.BgNight.GetComponent<SpriteRenderer>().color.a:F1} combo={RoundData.Combo} power={RoundData.SuperAtkPower} dabaojian={RoundData.DabaojianLevel} paused={GameManager.IsPause}");
    }
}
