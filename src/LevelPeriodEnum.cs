/// <summary>
/// Level phases: fighting normal enemies, fighting the boss, or waiting for the next level.
/// </summary>
public enum LevelPeriodEnum
{
    FightingWithNormalEnemy,
    FightingBoss,
    WaitForNextLevel,
}
