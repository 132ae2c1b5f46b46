/*
 * Holds per-round counters and state as static fields that ClearRoundData resets to their starting
 * values.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RoundData
{
    /// <summary>
    /// Does not reset RoundStartTime, LastRespawnOrReviveTime or LastSlashTime.
    /// </summary>
    public static void ClearRoundData()
    {
        Score = 0;
        Kill = 0;
        Combo = 0;
        HighestCombo = 0;
        // Starts at one less than MainData.GetBishaNeedCombo returns for
        // ForeverDataHolder.BishaLevel; a result of 10 gives 9.
        SuperAtkPower = MainData.GetBishaNeedCombo(ForeverDataHolder.BishaLevel) - 1;
        Level = 1;
        LevelPeriod = LevelPeriodEnum.FightingWithNormalEnemy;
        CurRoundReviveTimes = 0;
        // Reset to -1 rather than 0, so that 0 stays distinct from the cleared state.
        AnqiId = -1;
        AnqiCount = 0;
        DabaojianLevel = 0;
        DroppedChangshengwans.Clear();
    }

    public static float RoundStartTime;
    public static float LastRespawnOrReviveTime;
    public static int Score;
    public static int Kill;
    public static int Combo;
    public static int HighestCombo;
    public static int SuperAtkPower;
    public static int Level;
    public static LevelPeriodEnum LevelPeriod;
    public static float LastSlashTime;
    public static int DabaojianLevel;
    public static int AnqiId;
    public static int AnqiCount;
    public static int CurRoundReviveTimes = 0;
    public static readonly List<int> DroppedChangshengwans = new List<int>();
}
