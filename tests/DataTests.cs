/*
 * Covers the data layer. The shipped level data must load and check clean at build. A bad file or
 * a bad list must be reported one line per problem while the old list stays. MainData getters keep
 * to their level ranges, random picks and Changshengwan conditions follow their rules, and saved
 * and round data behave across restarts. Unset clears a private static field by reflection; in J17
 * it empties ForeverDataHolder's cached data, so the next build must read it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Data.Proto;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// GetField returns null for an unknown name, so a misspelt field fails here with a
    /// NullReferenceException.
    /// </summary>
    internal static void Unset(Type t, string field) => t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

    [Fact]
    public void J16_ShippedDataLoadedAtStartAndPassesCheck()
    {
        Assert.Empty(World.Errors(() => World.Build()));
        Assert.Equal(4, MainData.LevelDataList.Count);
        // An empty string from CheckAllLevelData means no problem was found in the four levels.
        Assert.Equal("", MainData.CheckAllLevelData(MainData.LevelDataList));
    }

    [Fact]
    public void J16_BadDataFileKeepsOldListAndEachProblemIsLogged()
    {
        World.Build();
        Scene.Build();
        // The registered bytes make the load fail, logged first as an Exception line, and the list
        // set below stays as the same object.
        Resources.Register(MainData.AllLevelDataPath, new TextAsset(new byte[] { 0x0A, 0x05 }));
        // Level 1 has no waves. In level 2, waves 1 to 4 each break one rule (boss without types,
        // type and count lists of different lengths, zero enemy count, types missing), and waves 5
        // and 6 are valid. So the second log has exactly five lines, with levels and waves counted
        // from 1.
        var bad = new List<LevelData>
        {
            new LevelData(),
            new LevelData { WaveDataList = {
                new WaveData { Boss = true },
                new WaveData { Boss = true, BossEnemyTypeList = { 200 } },
                new WaveData { EnemyTypeThisTeamList = { 100 } },
                new WaveData { EnemyNumberThisTeam = 1 },
                new WaveData { Boss = true, BossEnemyTypeList = { 200 }, BossEnemyCountList = { 1 } },
                new WaveData { EnemyNumberThisTeam = 1, EnemyTypeThisTeamList = { 100 } } } },
        };
        MainData.LevelDataList = bad;
        // One frame is enough for the reload and the check to run.
        var logs = World.Errors(() => World.Run(World.Frame));
        Assert.Same(bad, MainData.LevelDataList);
        Assert.Equal(2, logs.Count);
        Assert.StartsWith("Exception:", logs[0]);
        Assert.Equal("Error:数据错误:\n第1关没有一个波\n第2关第1波是BOSS但没有安排兵种\n第2关第2波的BossEnemyTypeList与BossEnemyCountList长度不一致\n"
            + "第2关第3波出兵数量为0\n第2关第4波不是BOSS但没有安排兵种\n", logs[1]);
    }

    [Fact]
    public void J16_GettersRangeRules()
    {
        // Out-of-range levels fall back. Dabaojian levels 0 and 4 give 0. Bisha levels -1 and 4
        // give 0 damage and need a combo of 100, while level 0 gives 200 and 35 and level 3 gives
        // 300 and 22.
        int[] Of(Func<int, int> f, params int[] levels) => levels.Select(f).ToArray();
        Assert.Equal(new[] { 0, 50, 100, 0 }, Of(MainData.GetDabaojianAtkDamageEnhance, 0, 1, 3, 4));
        Assert.Equal(new[] { 0, 6, 12, 0 }, Of(MainData.GetDabaojianAtkRangeEnhance, 0, 1, 3, 4));
        Assert.Equal(new[] { 0, 200, 300, 0 }, Of(MainData.GetBishaDamage, -1, 0, 3, 4));
        Assert.Equal(new[] { 100, 35, 22, 100 }, Of(MainData.GetBishaNeedCombo, -1, 0, 3, 4));
        World.Build();
        // Buff 3 at level 2 lasts 30 and has number 80. Buff 0 set to level 4 makes CheckAllData
        // log a single error naming that buff and level.
        ForeverDataHolder.ForeverData.BuffLevelList[3] = 2;
        Assert.Equal((30f, 80f), (MainData.GetDurationOfBuff(3), MainData.GetNumberOfBuff(3, 0)));
        ForeverDataHolder.ForeverData.BuffLevelList[0] = 4;
        Assert.Contains("BuffID:0等级4", Assert.Single(World.Errors(MainData.CheckAllData)));
    }

    [Fact]
    public void J16_RandomIndexIsMinusOneWhenEmptyOrRollPassesSum()
    {
        // An empty list gives -1. With weights 0 and 0.5, 300 draws yield only -1 and 1: the zero
        // weight is never chosen, and a roll beyond the 0.5 total gives -1.
        Assert.Equal(-1, MainData.GetRandomIndexInDistribution(new List<float>()));
        var seen = Enumerable.Range(0, 300).Select(_ => MainData.GetRandomIndexInDistribution(new List<float> { 0, 0.5f }));
        Assert.Equal(new[] { -1, 1 }, seen.Distinct().OrderBy(i => i));
    }

    [Fact]
    public void J16_ChangshengwanConditionsAndOneDropPerRound()
    {
        // Now evaluates the three conditions afresh on each call. At level 4 the first holds only
        // on the last wave with no enemies left, and at level 8 the first two hold.
        var gm = World.StartRound(4f);
        bool[] Now() => MainData.ChangshengwanConditionList.Select(c => c()).ToArray();
        RoundData.Level = 3;
        Assert.Equal(new[] { false, false, false }, Now());
        RoundData.Level = 4;
        gm.Wave = MainData.LevelDataList[3].WaveDataList.Count;
        Assert.NotEmpty(gm.EnemyCharacters);
        Assert.False(Now()[0]);
        gm.EnemyCharacters.Clear();
        Assert.True(Now()[0]);
        gm.Wave--;
        Assert.False(Now()[0]);
        RoundData.Level = 8;
        Assert.Equal(new[] { true, true, false }, Now());
        // Two drops at the same spot give codes 0 and 1, each once. After code 0 is marked eaten
        // and the game restarts, a drop at level 8 gives only 1.
        gm.CheckDropChangshengwan(new Vector2(300, 100));
        gm.CheckDropChangshengwan(new Vector2(300, 100));
        Assert.Equal(new[] { 0, 1 }, RoundData.DroppedChangshengwans);
        Assert.Equal(new[] { 0, 1 }, gm.GameContainer.GetComponentsInChildren<Changshengwan>().Select(c => c.Code));
        ForeverDataHolder.ForeverData.ChangshengwanEatenList[0] = true;
        gm.RestartGame();
        RoundData.Level = 8;
        gm.CheckDropChangshengwan(new Vector2(300, 100));
        Assert.Equal(new[] { 1 }, RoundData.DroppedChangshengwans);
    }

    [Fact]
    public void J17_SavedDataReadBackOnNextStart()
    {
        var gm = World.Build();
        // RestartGame stores the BishaLevel. After the cache is cleared and the scene rebuilt,
        // GameTimes 2 counts both restarts and BishaLevel 2 comes back.
        ForeverDataHolder.ForeverData.BishaLevel = 2;
        gm.RestartGame();
        Unset(typeof(ForeverDataHolder), "_foreverData");
        gm = Scene.Build();
        World.Run(World.Frame);
        gm.RestartGame();
        Assert.Equal((2, 2, 26), (ForeverDataHolder.ForeverData.GameTimes, ForeverDataHolder.BishaLevel, RoundData.SuperAtkPower));
    }

    [Fact]
    public void J17_RestartClearsListedRoundData()
    {
        var gm = World.StartRound();
        RoundData.Score = RoundData.Kill = RoundData.Combo = RoundData.HighestCombo = RoundData.SuperAtkPower = 9;
        RoundData.Level = 3;
        RoundData.LevelPeriod = LevelPeriodEnum.FightingBoss;
        RoundData.CurRoundReviveTimes = RoundData.AnqiCount = RoundData.DabaojianLevel = 2;
        RoundData.AnqiId = 1100;
        RoundData.DroppedChangshengwans.Add(1);
        // Expected after the restart: score, kills and both combos 0, super power 34, level 1, the
        // normal-enemy period, no revives, AnqiId -1, zero anqi and Dabaojian, and an empty
        // Changshengwan list.
        gm.RestartGame();
        Assert.Equal(new object[] { 0, 0, 0, 0, 34, 1, LevelPeriodEnum.FightingWithNormalEnemy, 0, -1, 0, 0, 0 },
            new object[] { RoundData.Score, RoundData.Kill, RoundData.Combo, RoundData.HighestCombo, RoundData.SuperAtkPower, RoundData.Level,
                RoundData.LevelPeriod, RoundData.CurRoundReviveTimes, RoundData.AnqiId, RoundData.AnqiCount, RoundData.DabaojianLevel,
                RoundData.DroppedChangshengwans.Count });
    }
}
