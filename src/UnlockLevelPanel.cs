using UnityEngine;

/// <summary>
/// The level purchase gate.
/// </summary>
public class UnlockLevelPanel : MonoBehaviour
{
    public static void Load()
    {
        new GameObject("UnlockLevelPanel").AddComponent<UnlockLevelPanel>();
        MainRoot.TempSingletonPanelsCount++;
    }
}
