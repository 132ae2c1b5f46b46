using UnityEngine;

public class RevivePanel : MonoBehaviour
{
    public static void Load()
    {
        new GameObject("RevivePanel").AddComponent<RevivePanel>();
        MainRoot.TempSingletonPanelsCount++;
    }

    /// <summary>
    /// The panel's revive button.
    /// </summary>
    public void Revive()
    {
        RoundData.CurRoundReviveTimes++;
        MainRoot.TempSingletonPanelsCount--;
        Destroy(gameObject);
        GameManager.Instance.RevivePlayer();
    }
}
