/// <summary>
/// Global game numbers.
/// </summary>
public class GameNumericsHolder
{
    public static readonly GameNumericsHolder Instance = new GameNumericsHolder();

    public int BombAtk = 100;
    /// <summary>
    /// In std units.
    /// </summary>
    public float BombRange = 150f;

    /// <summary>
    /// Seconds from a wave's start to its first spawn.
    /// </summary>
    public static float WaveInterval = 2f;
    public static int KillScore = 10;
    /// <summary>
    /// Extra score for each combo step past the first.
    /// </summary>
    public static int KillExScoreNumber = 2;
    public static float ComboTimeLimit = 2f;
}
