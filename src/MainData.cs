/*
 * Holds the game's static tuning tables (buffs, upgrade prices, Dabaojian and Bisha arrays, Anqi
 * data, level waves) and small lookups that index them, mostly by the player's stored levels in
 * ForeverDataHolder.ForeverData. LevelDataList starts with built-in waves and is replaced
 * wholesale when LoadAllLevelData parses a serialized AllLevelData. The Changshengwan conditions
 * read live round state from RoundData and GameManager.Instance rather than taking arguments.
 * CheckAllData cross-checks the tables against each other and against the stored levels, and
 * gathers every mismatch into one logged error. The buff lookups index lists directly, so a
 * mismatch that CheckAllData reports would make them throw.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Data.Proto;
using UnityEngine;
using System.Linq;

public static class MainData
{
    public static bool ShowReviveHintTest = true;
    /// <summary>
    /// The position of each entry in BuffDataList is the buff id passed to GetDurationOfBuff, and
    /// UpgradableItem Ids 1000 to 1003 map onto positions 0 to 3. Within an entry, DurationList and
    /// Num0List are indexed by the stored buff level, so both must have the same length;
    /// CheckAllData reports entries where they differ or are empty.
    /// </summary>
    public static AllBuffData AllBuffData = new AllBuffData
    {
        BuffDataList = new List<BuffData>
        {
            new BuffData
            {
                DurationList = new List<float> {2, 2, 2, 2}, //持续时间
                Num0List = new List<float> {40, 60, 80, 100}, //无敌抵挡攻击的次数
            },
            new BuffData
            {
                DurationList = new List<float> {3, 3.5f, 4, 4.5f, 5, 6}, //持续时间
                Num0List =new List<float> {0, 0, 0, 0, 0, 0},
            },
            new BuffData
            {
                DurationList = new List<float> {10, 15, 20, 25, 30, 35}, //持续时间
                Num0List = new List<float> {0,0,0,0,0,0},
            },
            new BuffData
            {
                DurationList = new List<float> {20, 25, 30, 35, 40, 45}, //持续时间,
                Num0List = new List<float> {40, 60, 80, 120, 160, 200}, //无敌抵挡攻击的次数

            },
                                                                                                      
        }
    };

    /// <summary>
    /// Indexed by level minus one in GetDabaojianAtkDamageEnhance; its length also defines
    /// DabaojianMaxLevel and must equal the length of DabaojianAtkRangeEnhances.
    /// </summary>
    private static readonly int[] DabaojianAtkDamageEnhances = {50, 75, 100};
    private static readonly int[] DabaojianAtkRangeEnhances = {6, 10, 12};
    public class UpgradableItem{
        /// <summary>
        /// 0血药瓶
        /// 1加速药瓶
        /// 2伤害药瓶
        /// 3罩子药瓶
        /// 
        /// 1000无双Buff
        /// 1001龙腾Buff
        /// 1002风舞Buff
        /// 1003虎啸Buff
        /// </summary>
        public int Id;
        /// <summary>
        /// One entry per level, holding the price for that level; CheckAllData requires the count
        /// to match the number of levels in the table the Id refers to (4 for Id 1000, 6 for 1001
        /// to 1003, 5 for 1100, 4 for 2000).
        /// </summary>
        public List<LevelInfo> LevelInfoList;
        public class LevelInfo{
            public int UpgradeCost;//升级到这个档次要花多少钱
        }
    }
    

    /// <summary>
    /// 所有让玩家可以花钱升级的东西的策划级数据
    /// </summary>
    public static List<UpgradableItem> UpgradableItemList = new List<UpgradableItem>
    {
        new UpgradableItem{
            Id = 1000,
            LevelInfoList = new List<UpgradableItem.LevelInfo>{
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 200,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 500,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 1000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 9999,
                },
            },
        },
        new UpgradableItem{
            Id = 1001,
            LevelInfoList = new List<UpgradableItem.LevelInfo>{
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 50,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 200,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 500,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 1000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 2000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 9999,
                },
            },
        },
        new UpgradableItem{
            Id = 1002,
            LevelInfoList = new List<UpgradableItem.LevelInfo>{
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 50,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 200,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 500,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 1000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 2000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 9999,
                },
            },
        },
        new UpgradableItem{
            Id = 1003,
            LevelInfoList = new List<UpgradableItem.LevelInfo>{
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 50,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 200,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 500,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 1000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 2000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 9999,
                },
            },
        },
        new UpgradableItem{
            Id = 1100,
            LevelInfoList = new List<UpgradableItem.LevelInfo>{
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 100,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 200,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 500,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 1000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 9999,
                },
            },
        },
        new UpgradableItem{
            Id = 1101,
            LevelInfoList = new List<UpgradableItem.LevelInfo>{
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 100,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 200,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 500,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 1000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 9999,
                },
            },
        },
        new UpgradableItem{
            Id = 2000,
            LevelInfoList = new List<UpgradableItem.LevelInfo>{
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 100,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 500,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 1000,
                },
                new UpgradableItem.LevelInfo{
                    UpgradeCost = 9999,
                },
            },
        },
    };

    /// <summary>
    /// Looks up the entry by buffId, then uses the player's stored level for that buff as the index
    /// into DurationList. Example: buff 1 at stored level 2 gives 4 seconds. A stored level at or
    /// beyond the list length throws rather than clamping.
    /// </summary>
    public static float GetDurationOfBuff(int buffId)
    {
        return AllBuffData.BuffDataList[buffId].DurationList[ForeverDataHolder.ForeverData.BuffLevelList[buffId]];
    }

    /// <summary>
    /// Picks from Num0List with the same buffId and stored-level indexing as GetDurationOfBuff.
    /// Example: buff 3 at stored level 2 gives 80, and buff 0 at level 3 gives 100.
    /// </summary>
    public static float GetNumberOfBuff(int buffId, int index)
    {
        return AllBuffData.BuffDataList[buffId].Num0List[ForeverDataHolder.ForeverData.BuffLevelList[buffId]];
    }

    /// <summary>
    /// Equals the number of entries in the damage array, 3 with the current data, which is also the
    /// highest level the 1-based getters below accept.
    /// </summary>
    public static int DabaojianMaxLevel
    {
        get { return DabaojianAtkDamageEnhances.Length; }
    }

    /// <summary>
    /// Takes a 1-based level: level 1 gives 50 and level 3 gives 100. Level 0, negatives and
    /// anything above DabaojianMaxLevel fall through to 0, meaning no bonus.
    /// </summary>
    public static int GetDabaojianAtkDamageEnhance(int level)
    {
        level -= 1;
        if (0 <= level && level < DabaojianAtkDamageEnhances.Length)
        {
            return DabaojianAtkDamageEnhances[level];
        }
        return 0;
    }

    /// <summary>
    /// Uses the same 1-based rule as the damage getter, so level 2 gives 10. Out-of-range levels
    /// give 0.
    /// </summary>
    public static int GetDabaojianAtkRangeEnhance(int level)
    {
        level -= 1;
        if (0 <= level && level < DabaojianAtkRangeEnhances.Length)
        {
            return DabaojianAtkRangeEnhances[level];
        }
        return 0;
    }

    /// <summary>
    /// BishaDamages and BishaNeedCombos are read with the same 0-based level and must stay the same
    /// length; CheckAllData also compares the player's stored BishaLevel and the price list of Id
    /// 2000 against this length.
    /// </summary>
    public static readonly int[] BishaDamages = {200, 230, 260, 300};
    private static readonly int[] BishaNeedCombos = {35, 30, 27, 22};

    /// <summary>
    /// Uses a 0-based level, unlike the Dabaojian getters: level 0 gives 200 and level 3 gives 300.
    /// Any other level gives 0 damage.
    /// </summary>
    public static int GetBishaDamage(int level)
    {
        if (0 <= level && level < BishaDamages.Length)
        {
            return BishaDamages[level];
        }
        return 0;
    }

    /// <summary>
    /// With a 0-based level, level 0 needs 35 combos and level 3 needs 22. An out-of-range level
    /// falls back to 100.
    /// </summary>
    public static int GetBishaNeedCombo(int level)
    {
        if (0 <= level && level < BishaNeedCombos.Length)
        {
            return BishaNeedCombos[level];
        }
        return 100;
    }

    /// <summary>
    /// Each AnqiData's LevelNum0List must hold exactly LevelCount values; CheckAllData reports a
    /// mismatch, and it compares the price list of upgrade Id 1100 against LevelCount of the first
    /// entry.
    /// </summary>
    public static AllAnqiData AllAnqiData = new AllAnqiData
    {
        AnqiDataList = new List<AnqiData>
        {
            new AnqiData
            {
                NonLevelNumList = new List<float>{20, 20 * 60},//无等级参数：CD冷却时间（20单位=1秒）、最最低电量消耗（如果电量不够最低电量消耗，那么直接打光来发,20单位=1血）
                LevelCount = 5,//如果有5个等级，这个字段就等于5，允许用户模糊设置
                LevelNum0List = new List<float>{0.9f, 0.8f, 0.7f, 0.6f, 0.5f},//等级参数：发射物速度比率（越小越快）。
                                                                                //如果有五个等级，你需要写5个数字
            },
            new AnqiData
            {
                NonLevelNumList = new List<float>{ 4,0.6f,},
                LevelCount = 5,
                LevelNum0List = new List<float>{100,120,140,160,200},//等级参数：量离越远越不痛，表示 100% - x%
            },
        },
    };

    public static readonly string AllLevelDataPath = "Data/allleveldata";

    public static int ChangshengwanAddHp = 40;

    /// <summary>
    /// Conditions take no arguments, so each one reads global round state at the moment it is
    /// called.
    /// </summary>
    public delegate bool ChangshengwanConditionHandler();

    /// <summary>
    /// CheckAllData requires ForeverData.ChangshengwanEatenList to have at least as many entries as
    /// this array.
    /// </summary>
    public static ChangshengwanConditionHandler[] ChangshengwanConditionList =
    {
        ()=>
        {
            // Each condition has the same shape around a threshold level N (4, 7 or 9). A level
            // above N is true, a level below N is false, and at level N it is true only when the
            // current wave equals the wave count of LevelDataList[N-1] and no enemies remain.
            // Example: at level 4 with 3 waves in LevelDataList[3], wave 3 with zero enemies gives
            // true.
            if (RoundData.Level > 4)
                return true;
            if (RoundData.Level < 4)
                return false;
            // RoundData.Level is treated as 1-based here, so level 4 reads index 3; LevelDataList
            // must hold at least that many levels whenever the level equals the threshold.
            var levelData = MainData.LevelDataList[3];
            if (GameManager.Instance.Wave != levelData.WaveDataList.Count)
                return false;
            if (GameManager.Instance.EnemyCharacters.Count == 0)
                return true;
            return false;
        },
        ()=>
        {
            if (RoundData.Level > 7)
                return true;
            if (RoundData.Level < 7)
                return false;
            var levelData = MainData.LevelDataList[6];
            if (GameManager.Instance.Wave != levelData.WaveDataList.Count)
                return false;
            if (GameManager.Instance.EnemyCharacters.Count == 0)
                return true;
            return false;
        },
        ()=>
        {
            if (RoundData.Level > 9)
                return true;
            if (RoundData.Level < 9)
                return false;
            var levelData = MainData.LevelDataList[8];
            if (GameManager.Instance.Wave != levelData.WaveDataList.Count)
                return false;
            if (GameManager.Instance.EnemyCharacters.Count == 0)
                return true;
            return false;
        }
    };
    
    /// <summary>
    /// The parsed list is assigned only after ParseFrom returns, so bad bytes leave the previous
    /// LevelDataList in place; the exception is logged instead of thrown.
    /// </summary>
    public static void LoadAllLevelData(byte[] bytes)
    {
        try
        {
            var allLevelData = new AllLevelData();
            allLevelData.ParseFrom(bytes);
            LevelDataList = allLevelData.LevelDataList;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Walks the weights while keeping a running total and returns the first index whose total
    /// exceeds a random value between 0 and 1. Example with {0.2, 0.2, 0.2, 0.1, 0.1}: a roll of
    /// 0.45 passes totals 0.2 and 0.4 and stops at 0.6, giving index 2. The weights are not
    /// normalised, so when they add up to less than 1, here 0.8, a roll of 0.85 matches nothing and
    /// -1 is returned. An empty list also returns -1.
    /// </summary>
    public static int GetRandomIndexInDistribution(List<float> distribution)
    {
        var rand = UnityEngine.Random.value;
        var sum = 0f;
        for (var i = 0; i < distribution.Count; i++)
        {
            sum += distribution[i];
            if (rand < sum)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Built-in level data, used until LoadAllLevelData replaces it. Each WaveData's
    /// ItemOddsThisTeamList has one entry for each entry of ItemTypeThisTeamList.
    /// </summary>
    public static List<LevelData> LevelDataList = new List<LevelData>
    {
        new LevelData
        {
            WaveDataList = new List<WaveData>
            {
                new WaveData
                {
                    EnemyNumberThisTeam = 2,
                    EnemyTypeThisTeamList = new List<int> {100, 101},
                    ItemTypeThisTeamList = new List<int> {1000, 1001, 1003, 1200, 1300},
                    ItemOddsThisTeamList = new List<float> {0.2f, 0.2f, 0.2f, 0.1f, 0.1f},
                    EnemyTeamColdTime = 2,
                },
                new WaveData
                {
                    EnemyNumberThisTeam = 6,
                    EnemyTypeThisTeamList = new List<int> {100, 101},
                    ItemTypeThisTeamList = new List<int> {1002},
                    ItemOddsThisTeamList = new List<float> {0.05f},
                    EnemyTeamColdTime = 2,
                },
                new WaveData
                {
                    Boss = true,
                    EnemyNumberThisTeam = 7,
                    EnemyTypeThisTeamList = new List<int> {200},
                    ItemTypeThisTeamList = new List<int> {1000},
                    ItemOddsThisTeamList = new List<float> {0.05f},
                    EnemyTeamColdTime = 2,
                },
            },
        },
        new LevelData
        {
            WaveDataList = new List<WaveData>
            {
                new WaveData
                {
                    EnemyNumberThisTeam = 5,
                    EnemyTypeThisTeamList = new List<int> {100, 101, 102},
                    ItemTypeThisTeamList = new List<int> {2},
                    ItemOddsThisTeamList = new List<float> {0.05f},
                    EnemyTeamColdTime = 2,
                },
                new WaveData
                {
                    EnemyNumberThisTeam = 6,
                    EnemyTypeThisTeamList = new List<int> {100, 101, 102},
                    ItemTypeThisTeamList = new List<int> {2},
                    ItemOddsThisTeamList = new List<float> {0.05f},
                    EnemyTeamColdTime = 2,
                },
                new WaveData
                {
                    Boss = true,
                    EnemyNumberThisTeam = 7,
                    EnemyTypeThisTeamList = new List<int> {100, 101, 102},
                    ItemTypeThisTeamList = new List<int> {2},
                    ItemOddsThisTeamList = new List<float> {0.05f},
                    EnemyTeamColdTime = 2,
                },
            },
        },
    };

    /// <summary>
    /// Returns all problems as newline-separated messages, with level and wave numbers shown
    /// 1-based; an empty string means nothing was found.
    /// </summary>
    public static string CheckAllLevelData(List<LevelData> levelDataList)
    {
        var r = string.Empty;
        for (var i = 0; i < levelDataList.Count; i++)
        {
            var d = levelDataList[i];
            // A level without waves gets a single message and its wave checks are skipped.
            if (d.WaveDataList.Count == 0)
            {
                r += $"第{i+1}关没有一个波\n";
                continue;
            }
            for (var w = 0; w < d.WaveDataList.Count; w++)
            {
                var wd = d.WaveDataList[w];
                // Boss waves are checked only through the Boss lists, which must be non-empty and
                // the same length. Other waves must spawn more than zero enemies from at least one
                // enemy type.
                if (wd.Boss)
                {
                    if (wd.BossEnemyTypeList.Count == 0)
                    {
                        r += $"第{i+1}关第{w+1}波是BOSS但没有安排兵种\n";
                    }
                    if (wd.BossEnemyTypeList.Count != wd.BossEnemyCountList.Count)
                    {
                        r += $"第{i+1}关第{w+1}波的BossEnemyTypeList与BossEnemyCountList长度不一致\n";
                    }
                }
                else
                {
                    if (wd.EnemyNumberThisTeam <= 0)
                    {
                        r += $"第{i+1}关第{w+1}波出兵数量为0\n";
                    }
                    if (wd.EnemyTypeThisTeamList.Count == 0)
                    {
                        r += $"第{i+1}关第{w+1}波不是BOSS但没有安排兵种\n";
                    }
                }
            }
        }
        return r;
    }

    /// <summary>
    /// Collects messages from the level check and every table check into one string and logs it
    /// once with Debug.LogError. Any exception, such as a stored level list shorter than the table
    /// it is checked against, is caught and logged instead, and the messages gathered so far are
    /// then dropped.
    /// </summary>
    public static void CheckAllData()
    {
        try
        {
            var errors = CheckAllLevelData(LevelDataList);
            var f = ForeverDataHolder.ForeverData;
            for (var i = 0; i < AllBuffData.BuffDataList.Count; i++)
            {
                var d = AllBuffData.BuffDataList[i];
                if (d.DurationList.Count <= 0)
                {
                    errors += $"AllBuffData.BuffDataList[{i}].DurationList长度为0\n";
                }
                if (d.DurationList.Count != d.Num0List.Count)
                {
                    errors += $"AllBuffData.BuffDataList[{i}].DurationList长度与Num0List不一致\n";
                }
                // Stored buff levels are 0-based, so a level is valid only while level + 1 fits
                // the duration count. Example: with 4 durations, stored level 3 passes and level 4
                // is reported.
                if (f.BuffLevelList[i] + 1 > d.DurationList.Count)
                {
                    errors += $"玩家Buff等级太高，没有数值对应了。BuffID:{i}等级{f.BuffLevelList[i]}。\n";
                }
            }
            if (DabaojianAtkDamageEnhances.Length <= 0)
            {
                errors += $"DabaojianAtkDamageEnhances长度为0\n";
            }
            if (DabaojianAtkDamageEnhances.Length != DabaojianAtkRangeEnhances.Length)
            {
                errors += $"DabaojianAtkDamageEnhances长度与DabaojianAtkRangeEnhances不一致\n";
            }
            if (BishaDamages.Length <= 0)
            {
                errors += $"BishaDamages长度为0\n";
            }
            if (BishaDamages.Length != BishaNeedCombos.Length)
            {
                errors += $"BishaDamages长度与BishaNeedCombos不一致\n";
            }
            // Same 0-based rule for the Bisha level: with 4 damages, stored levels up to 3 pass.
            if (f.BishaLevel + 1 > BishaDamages.Length)
            {
                errors += $"玩家必杀等级太高，没有数值对应了。等级{f.BishaLevel}。\n";
            }
            for (var i = 0; i < AllAnqiData.AnqiDataList.Count; i++)
            {
                if (AllAnqiData.AnqiDataList[i].LevelCount <= 0)
                {
                    errors += $"AllAnqiData.AnqiDataList[{i}].LevelCount为0，没有等级吗\n";
                }
                if (AllAnqiData.AnqiDataList[i].LevelNum0List.Count != AllAnqiData.AnqiDataList[i].LevelCount)
                {
                    errors += $"AllAnqiData.AnqiDataList[{i}].LevelNum0List长度!=LevelCount，数据缺失\n";
                }
                // This check passes any stored Anqi level up to LevelCount inclusive.
                if (f.AnqiLevelList[i] > AllAnqiData.AnqiDataList[i].LevelCount)
                {
                    errors += $"玩家暗器等级太高，没有数值对应了。AnqiID:{i}等级{f.AnqiLevelList[i]}。\n";
                }
            }
            // The upgrade-price checks below run only if every earlier check came back empty, so
            // they report only after the basic table problems are cleared.
            if (string.IsNullOrEmpty(errors))
            {
                // Id bi maps to buff position bi - 1000, so each buff Id needs exactly one price
                // per duration entry, and every price must be zero or more.
                for (var bi = 1000; bi < 1004; bi++) //检查可升级项目列表里4个无双级别
                {
                    var pi = UpgradableItemList.Find(x => x.Id == bi);
                    if (pi == null)
                    {
                        errors += $"没有ID为{bi}的可升级项目数据\n";
                        continue;
                    }
                    if (pi.LevelInfoList.Count != AllBuffData.BuffDataList[bi - 1000].DurationList.Count)//必须为每一个BUFF档次写购买价格
                    {
                        errors += $"Buff-{bi}的策划级数据LevelInfoList长度与级数不一致\n";
                    }
                    for (var ii = 0; ii < pi.LevelInfoList.Count; ii++)
                    {
                        var fr = pi.LevelInfoList[ii];
                        if (fr.UpgradeCost < 0)
                        {
                            errors += $"可升级项目{bi}的第{ii}级升级价格为负\n";
                        }
                    }
                }
                // The loop bound stops after a single pass, so only Id 1100 is checked here,
                // against AnqiDataList[0].
                for (var bi = 1100; bi < 1101; bi++) //检查可升级项目列表里的暗器级别
                {
                    var pi = UpgradableItemList.Find(x => x.Id == bi);
                    if (pi == null)
                    {
                        errors += $"没有ID为{bi}的可升级项目数据\n";
                        continue;
                    }
                    if (pi.LevelInfoList.Count != AllAnqiData.AnqiDataList[bi - 1100].LevelCount)//必须为每一个BUFF档次写购买价格
                    {
                        errors += $"暗器-{bi}的策划级数据LevelInfoList长度与级数不一致\n";
                    }
                    for (var ii = 0; ii < pi.LevelInfoList.Count; ii++)
                    {
                        var fr = pi.LevelInfoList[ii];
                        if (fr.UpgradeCost < 0)
                        {
                            errors += $"可升级项目{bi}的第{ii}级升级价格为负\n";
                        }
                    }
                }
                {
                    // Id 2000 needs one price per entry of BishaDamages; a missing item is
                    // reported and its price checks are skipped.
                    var pi = UpgradableItemList.Find(x => x.Id == 2000);
                    if (pi == null)
                    {
                        errors += "没有ID为2000的可升级项目数据\n";
                    }
                    else
                    {
                        if (pi.LevelInfoList.Count != BishaDamages.Length)//必须为每一个BUFF档次写购买价格
                        {
                            errors += "必杀-2000的策划级数据LevelInfoList长度与级数不一致\n";
                        }
                        for (var ii = 0; ii < pi.LevelInfoList.Count; ii++)
                        {
                            var fr = pi.LevelInfoList[ii];
                            if (fr.UpgradeCost < 0)
                            {
                                errors += $"可升级项目2000的第{ii}级升级价格为负\n";
                            }
                        }
                    }
                }
                // Every Changshengwan condition needs a matching slot in the stored eaten list.
                if (f.ChangshengwanEatenList.Count < ChangshengwanConditionList.Length)
                {
                    errors += "ForeverData.ChangshengwanEatenList长度少于长生丸实际数量\n";
                }
            }
            if (!string.IsNullOrEmpty(errors))
            {
                Debug.LogError("数据错误:\n" + errors);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
