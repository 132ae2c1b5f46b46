/*
 * Stores the width and hp fraction. When a bar is set, it stretches the bar's x scale to width
 * times fraction, so a width of 40 at half hp gives 20.
 */
using UnityEngine;

/// <summary>
/// 角色头上的血条
/// </summary>
public class CharacterHpBar : MonoBehaviour
{
    public int Width;
    public float Fraction;

    /// <summary>
    /// 随血量伸缩的条，可以不设
    /// </summary>
    public Transform Bar;

    public void Set(int width, float fraction)
    {
        Width = width;
        Fraction = fraction;
        if (Bar)
        {
            Bar.localScale = new Vector3(width * fraction, Bar.localScale.y, Bar.localScale.z);
        }
    }
}
