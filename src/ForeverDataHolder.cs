using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The player's saved data, kept across rounds and game starts.
/// </summary>
public class ForeverData
{
    /// <summary>
    /// Zero-based purchased level of each buff, indexed by buff ID.
    /// </summary>
    public List<int> BuffLevelList = new List<int> {0, 0, 0, 0};
    public int BishaLevel;
    public List<int> AnqiLevelList = new List<int> {0, 0};
    /// <summary>
    /// One flag per Changshengwan, indexed by Changshengwan.Code.
    /// </summary>
    public List<bool> ChangshengwanEatenList = new List<bool> {false, false, false};
    public int GameTimes;
    /// <summary>
    /// While true and UnlockedAllLevel is false, reaching level 4 opens the unlock panel.
    /// </summary>
    public bool LockLevel = true;
    public bool UnlockedAllLevel = false;
}

public static class ForeverDataHolder
{
    private const string FileName = "foreverdata.json";
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions {IncludeFields = true};
    private static ForeverData _foreverData;

    /// <summary>
    /// Read from the save file on first use, or the defaults when there is none.
    /// </summary>
    public static ForeverData ForeverData
    {
        get
        {
            if (_foreverData == null)
            {
                var path = Path.Combine(Application.persistentDataPath, FileName);
                _foreverData = File.Exists(path)
                    ? JsonSerializer.Deserialize<ForeverData>(File.ReadAllText(path), JsonOptions)
                    : new ForeverData();
            }
            return _foreverData;
        }
    }

    public static int BishaLevel
    {
        get { return ForeverData.BishaLevel; }
    }

    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), JsonSerializer.Serialize(ForeverData, JsonOptions));
    }
}
