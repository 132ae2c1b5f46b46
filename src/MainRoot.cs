using UnityEngine;

/// <summary>
/// The scene root, scaled 0.01: world = std / 100.
/// </summary>
public class MainRoot : MonoBehaviour
{
    public static MainRoot Instance { get; private set; }

    /// <summary>
    /// Panels open now; the game is paused while this is above 0.
    /// </summary>
    public static int TempSingletonPanelsCount;

    private void Awake()
    {
        Instance = this;
        TempSingletonPanelsCount = 0;
    }

    /// <summary>
    /// World position to std (game) position.
    /// </summary>
    public static Vector3 InverseTransformPoint(Vector3 world)
    {
        return Instance.transform.InverseTransformPoint(world);
    }
}
