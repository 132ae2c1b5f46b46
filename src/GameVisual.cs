using UnityEngine;

public static class GameVisual
{
    public const string GameSortingLayerName = "Game";

    /// <summary>
    /// 让特效和游戏物体画在同一个排序层
    /// </summary>
    public static void SetAllRenderersSortingLayer(GameObject go)
    {
        foreach (var r in go.GetComponentsInChildren<Renderer>())
        {
            r.sortingLayerName = GameSortingLayerName;
        }
    }
}
