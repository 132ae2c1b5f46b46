/*
 * Round tests build small level lists in memory, start a round, and step simulated time with
 * `World.Run` to check spawn timing, wave and level progression, boss placement and analytics
 * calls. `RoundSetup` supplies the fixtures: `Round` swaps in the levels and runs 1.6 s, `Until`
 * polls frame by frame, and `Kill` repeats hits until an enemy dies.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data.Proto;
using UnityEngine;
using Xunit;
using Src = BaseCharacter.AttackSourceEnum;

/// <summary>Test helpers: small level data, a boss spawned by a boss wave, kills through BeAttacked.</summary>
public static class RoundSetup
{
    /// <summary>
    /// An ordinary wave of `n` enemies drawn from the given type ids.
    /// </summary>
    public static WaveData W(int n, params int[] types) => new WaveData { EnemyNumberThisTeam = n, EnemyTypeThisTeamList = types.ToList() };

    /// <summary>
    /// `types[i]` is spawned `counts[i]` times; `warn` turns on the boss-coming warning.
    /// </summary>
    public static WaveData Boss(int[] types, int[] counts, bool warn = false) =>
        new WaveData { Boss = true, BossEnemyTypeList = types.ToList(), BossEnemyCountList = counts.ToList(), ShowBossCome = warn };

    public static GameManager Round(params WaveData[][] levels)
    {
        var gm = World.Build();
        MainData.LevelDataList = levels.Select(w => new LevelData { WaveDataList = w.ToList() }).ToList();
        gm.RestartGame();
        // After 1.6 s the player stands ready and the first wave's spawns have been queued;
        // `J1_RestartGameStartsRoundOnSchedule` shows them queued by 1.55 s.
        World.Run(1.6f);
        return gm;
    }

    public static EnemyCharacter Boss(int id)
    {
        var gm = Round(new[] { Boss(new[] { id }, new[] { 1 }) });
        // In the boss-wave test the boss appears between 1.8 s and 1.9 s after `Round`, so 2.05 s
        // is past that point.
        World.Run(2.05f);
        return gm.EnemyCharacters[0];
    }

    public static void Kill(EnemyCharacter e)
    {
        while (e.State != BaseCharacter.StateEnum.Die) e.BeAttacked(GameManager.Instance.MyPlayer, Src.SuperAtk);
    }

    /// <summary>
    /// Gives up after 600 frames (10 s at 60 frames per second), then fails if the condition still
    /// does not hold.
    /// </summary>
    public static void Until(System.Func<bool> done)
    {
        for (int i = 0; i < 600 && !done(); i++) World.Run(World.Frame);
        Assert.True(done());
    }

    /// <summary>
    /// `ToList` takes a copy, so changes to `EnemyCharacters` while enemies die cannot disturb the
    /// loop.
    /// </summary>
    public static void KillAll() => GameManager.Instance.EnemyCharacters.ToList().ForEach(Kill);
}

public class RoundTests
{
    [Fact]
    public void J1_RestartGameStartsRoundOnSchedule()
    {
        var gm = World.Build();
        Assert.Equal(4, MainData.LevelDataList.Count);
        AndroidActivity.Calls.Clear();
        gm.RestartGame();
        // The play count rises on restart, and the last assertion shows it has already been saved
        // to `foreverdata.json`.
        Assert.Equal(1, ForeverDataHolder.ForeverData.GameTimes);
        Assert.Contains("startLevel(1)", AndroidActivity.Calls);
        // Timeline after restart: no player at 0.45 s, HP bar full by 0.55 s, guide shown by 1.05
        // s, three spawns queued and level 1 shown by 1.55 s.
        World.Run(0.45f);
        Assert.Null(gm.MyPlayer);
        World.Run(0.1f);
        Assert.Equal(100, GameUI.Instance.HpBar.Hp);
        Assert.False(GameUI.Instance.GuideShown);
        World.Run(0.5f);
        Assert.True(GameUI.Instance.GuideShown);
        Assert.Empty(gm._waitingRespawnList);
        Assert.Equal(0, GameUI.Instance.PassedLevel);
        World.Run(0.5f);
        Assert.Equal(3, gm._waitingRespawnList.Count);
        Assert.Equal(1, GameUI.Instance.PassedLevel);
        Assert.Contains("\"GameTimes\":1", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "foreverdata.json")));
    }

    [Fact]
    public void J1_StartupChecksLevelDataOnce()
    {
        World.Build();
        var gm = Scene.Build();
        // The second level has no waves; it is serialised with protobuf and registered as the
        // level resource, so the next frame loads it.
        var data = new AllLevelData { LevelDataList = { new LevelData { WaveDataList = { RoundSetup.W(1, 100) } }, new LevelData() } };
        var ms = new System.IO.MemoryStream();
        ProtoBuf.Serializer.Serialize(ms, data);
        Resources.Register(MainData.AllLevelDataPath, new TextAsset(ms.ToArray()));
        var errors = World.Errors(() =>
        {
            World.Run(World.Frame);
            gm.RestartGame();
            World.Run(4f);
        });
        Assert.Equal(2, MainData.LevelDataList.Count);
        // Exactly one error is logged for the empty level, and the first level still spawns its
        // single enemy.
        Assert.Contains("第2关没有一个波", Assert.Single(errors));
        Assert.Single(gm.EnemyCharacters);
    }

    [Fact]
    public void J2_WavesAdvanceThroughLevelsAndStopAfterLast()
    {
        // Level 1 holds two waves (two of type 100, then one of 101); level 2 holds one of 102.
        var gm = RoundSetup.Round(new[] { RoundSetup.W(2, 100), RoundSetup.W(1, 101) }, new[] { RoundSetup.W(1, 102) });
        AndroidActivity.Calls.Clear();
        RoundSetup.Until(() => gm.EnemyCharacters.Count == 1);
        RoundSetup.KillAll();
        // The wave counter stays 1 until the second enemy of the wave is also dead.
        Assert.Equal(1, gm.Wave);
        World.Run(0.5f);
        Assert.Single(gm.EnemyCharacters);
        RoundSetup.KillAll();
        Assert.Equal(2, gm.Wave);
        World.Run(3f);
        Assert.Equal(101, gm.EnemyCharacters.Single().Id);
        RoundSetup.KillAll();
        Assert.Equal(2, RoundData.Level);
        // Clearing the last wave of level 1 reports `finishLevel(1)`, then `startLevel(2)`.
        Assert.Equal(new[] { "finishLevel(1)", "startLevel(2)" }, AndroidActivity.Calls);
        World.Run(3.1f);
        // Between levels the night background is fully opaque and the wave counter goes back to 1.
        Assert.Equal(1f, gm.BgNight.GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Equal(1, gm.Wave);
        Assert.Equal(2, GameUI.Instance.PassedLevel);
        World.Run(3f);
        Assert.Equal(102, gm.EnemyCharacters.Single().Id);
        Assert.Empty(World.Errors(() =>
        {
            RoundSetup.KillAll();
            World.Run(6f);
        }));
        // After the last level nothing more spawns, no error is logged, the night fades out and
        // the level number moves past the end to 3.
        Assert.Equal(0f, gm.BgNight.GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Equal(3, RoundData.Level);
        Assert.Empty(gm.EnemyCharacters);
        Assert.Empty(gm._waitingRespawnList);
        Assert.Equal(2, GameUI.Instance.PassedLevel);
    }

    [Fact]
    public void J2_SpawnsChainFromWaveInterval()
    {
        var gm = World.Build();
        gm.RestartGame();
        RoundSetup.Until(() => gm._waitingRespawnList.Count > 0);
        // Each queued spawn time must follow the previous one by 0.2 s to 0.5 s, starting from now
        // plus `WaveInterval`.
        float t = Time.time + GameNumericsHolder.WaveInterval;
        foreach (var s in gm._waitingRespawnList)
        {
            Assert.InRange(s - t, 0.2f, 0.5f);
            t = s;
        }
        // Stopping 0.05 s before the last queued time leaves fewer than three enemies; 0.1 s later
        // all three exist.
        World.Run(t - Time.time - 0.05f);
        Assert.True(gm.EnemyCharacters.Count < 3);
        World.Run(0.1f);
        Assert.Equal(3, gm.EnemyCharacters.Count);
        Assert.All(gm.EnemyCharacters, e => Assert.Same(gm.MyPlayer, e.TargetCharacter));
    }

    [Fact]
    public void J2_BossWaveSpawnsNearCentreAndAtPost()
    {
        var gm = RoundSetup.Round(new[] { RoundSetup.Boss(new[] { 100, 202, 204, 209 }, new[] { 2, 1, 1, 1 }, true) });
        Assert.Equal(LevelPeriodEnum.FightingBoss, RoundData.LevelPeriod);
        Assert.True(GameUI.Instance.BossWarningShown);
        World.Run(1.8f);
        Assert.Empty(gm.EnemyCharacters);
        var errors = World.Errors(() => World.Run(0.1f));
        // The two 100s, 202 and 204 appear; type 209 spawns nothing and logs one error mentioning
        // "BossID".
        Assert.Equal(new[] { 100, 100, 202, 204 }, gm.EnemyCharacters.Select(e => e.Id));
        Assert.All(gm.EnemyCharacters.Take(3), e => Assert.True(e.Position.magnitude <= 160));
        // The first three enemies land within 160 units of the centre, while 204 is placed exactly
        // at (0, 150).
        Assert.Equal(new Vector2(0, 150), gm.EnemyCharacters[3].Position);
        Assert.All(gm.EnemyCharacters, e => Assert.Same(gm.MyPlayer, e.TargetCharacter));
        Assert.Contains("BossID", Assert.Single(errors));
    }
}
