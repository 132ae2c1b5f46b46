/*
 * Exposes RoundData's id and count as properties. TryReduceOne takes one only while the count is
 * above zero and otherwise returns false, leaving the count unchanged.
 */
using UnityEngine;

/// <summary>
/// 暗器发射器。种类和数量存在RoundData里
/// </summary>
public class AnqiShooter : MonoBehaviour
{
    public int AnqiId
    {
        get { return RoundData.AnqiId; }
        set { RoundData.AnqiId = value; }
    }

    public int Count
    {
        get { return RoundData.AnqiCount; }
        set { RoundData.AnqiCount = value; }
    }

    public bool TryReduceOne()
    {
        if (Count <= 0)
        {
            return false;
        }
        Count--;
        return true;
    }
}
