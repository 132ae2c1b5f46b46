/*
 * Follows round flow over time: the player's death and revive, time-scale effects and pause,
 * camera shake, and the unlock panel on reaching level 4. Each test starts a round, some clear
 * _waitingRespawnList so no new enemy interferes, and then alternate World.Run with checks on
 * Time.timeScale, Time.time and GameManager.IsPause.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BaseCharacter;

public class FlowTests
{
    [Fact]
    public void J13_DeathSlowsDropsAndOpensRevivePanel_ReviveRestoresAndResumes()
    {
        var gm = World.StartRound();
        gm._waitingRespawnList.Clear();
        var p = gm.MyPlayer;
        var foe = ItemTests.Foe(gm, 0, 100, 0);
        // A 500-damage slash kills the player at full Hp and slows time to 0.1. The sorted items
        // listed spill out, including two each of 1101 and 1200, while the anqi count and
        // Dabaojian level fall to 0.
        foe.AtkDamage = 500;
        gm.AttainBuff(0);
        p.AnqiShooter = p.gameObject.AddComponent<AnqiShooter>();
        p.AnqiShooter.AnqiId = 1;
        p.AnqiShooter.Count = 2;
        RoundData.DabaojianLevel = 2;
        p.BeAttacked(foe, AttackSourceEnum.Slash);
        Assert.Equal(StateEnum.Die, p.State);
        Assert.Equal(0.1f, Time.timeScale, 4);
        Assert.Equal(new[] { 1000, 1002, 1003, 1101, 1101, 1200, 1200 }, World.All<PickableItem>().Select(i => i.ContentId).OrderBy(i => i));
        Assert.Equal((0, 0), (p.AnqiShooter.Count, RoundData.DabaojianLevel));
        // Slow motion ends between 0.95 and 1.05 s. The revive panel appears within 2 s more and
        // pauses the game, freezing Time.time with timeScale 0.
        World.Run(0.95f);
        Assert.Equal(0.1f, Time.timeScale, 4);
        World.Run(0.1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("RevivePanel"));
        World.Run(2f);
        var panel = GameObject.Find("RevivePanel");
        Assert.True(panel);
        Assert.True(GameManager.IsPause);
        float t = Time.time;
        World.Run(1f);
        Assert.Equal((t, 0f), (Time.time, Time.timeScale));
        // Reviving unpauses within 0.6 s, with full Hp and Stand state. It counts one revive, and
        // the foe is pushed from x = 100 past 130.
        panel.GetComponent<RevivePanel>().Revive();
        World.Run(0.6f);
        Assert.False(GameManager.IsPause);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal((100, 100, StateEnum.Stand), (p.Hp, GameUI.Instance.HpBar.Hp, p.State));
        Assert.Equal(1, RoundData.CurRoundReviveTimes);
        Assert.True(foe.Position.x > 130);
    }

    [Fact]
    public void J14_SlowestScaleWins_StdAndRealExpiry_PauseKeepsEffects()
    {
        World.StartRound();
        // With two effects active, the slowest scale, 0.2, applies. 1.05 s later only the 0.5 one
        // remains.
        GameManager.AddTimeScaleEffectWithStdDuration(0.5f, 1f);
        GameManager.AddTimeScaleEffectWithRealDuration(0.2f, 1f);
        Assert.Equal(0.2f, Time.timeScale, 4);
        World.Run(1.05f);
        Assert.Equal(0.5f, Time.timeScale, 4);
        // Raising the panel count pauses the game after one frame. 3 s of pause neither advance
        // Time.time nor remove the 0.5 effect.
        MainRoot.TempSingletonPanelsCount++;
        World.Run(World.Frame);
        Assert.True(GameManager.IsPause);
        float t = Time.time;
        World.Run(3f);
        Assert.Equal((t, 0f), (Time.time, Time.timeScale));
        MainRoot.TempSingletonPanelsCount--;
        World.Run(World.Frame);
        Assert.False(GameManager.IsPause);
        Assert.Equal(0.5f, Time.timeScale, 4);
        // A named effect can be removed by its key, leaving the earlier 0.5 scale, which has ended
        // 1.7 s later.
        GameManager.AddTimeScaleEffectWithStdDuration(0.3f, 100f, "x");
        Assert.Equal(0.3f, Time.timeScale, 4);
        GameManager.RemoveTimeScaleEffect("x");
        Assert.Equal(0.5f, Time.timeScale, 4);
        World.Run(1.7f);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void J15_OverlappingShakesAddAndCameraReturnsToZero()
    {
        var gm = World.StartRound();
        var cam = gm.GameCamera.transform;
        // Two upward shakes add up: after 0.1 s the camera is near 4 units up, against near 2 for
        // the single rightward shake. All have returned to exactly 0 within the next 0.4 s.
        gm.SlightlyShakeCamera(Vector2.up);
        gm.SlightlyShakeCamera(Vector2.up);
        World.Run(0.1f);
        Assert.InRange(cam.localPosition.y, 3.8f, 4.01f);
        gm.SlightlyShakeCamera(Vector2.right);
        World.Run(0.1f);
        Assert.InRange(cam.localPosition.x, 1.8f, 2.01f);
        World.Run(0.4f);
        Assert.Equal((0f, 0f), (cam.localPosition.x, cam.localPosition.y));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void J18_ReachingLevel4OpensUnlockPanelAndStaysPausedUnlessBought(bool bought)
    {
        var gm = World.StartRound();
        gm._waitingRespawnList.Clear();
        Assert.True(ForeverDataHolder.ForeverData.LockLevel);
        ForeverDataHolder.ForeverData.UnlockedAllLevel = bought;
        RoundData.Level = 3;
        int lastWave = gm.Wave = MainData.LevelDataList[2].WaveDataList.Count;
        gm.RespawnEnemyAtRandomPos(0).BeAttacked(gm.MyPlayer, AttackSourceEnum.Slash);
        World.Run(4f);
        Assert.Equal(4, RoundData.Level);
        Assert.Equal(!bought, (bool)GameObject.Find("UnlockLevelPanel"));
        Assert.Equal(!bought, GameManager.IsPause);
        Assert.Equal(bought ? 1 : lastWave, gm.Wave);
    }
}
