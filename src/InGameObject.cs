using UnityEngine;

/// <summary>
/// Base of every object on the battlefield. Position is in std coordinates on
/// transform.localPosition, and z follows y as depth, so lower objects are drawn in front.
/// </summary>
public class InGameObject : MonoBehaviour
{
    /// <summary>
    /// 个体时间流速，乘在每帧的移动量上
    /// </summary>
    public float TimeScale = 1;

    /// <summary>
    /// 显示用的子物体
    /// </summary>
    public GameObject ArtContent;

    public Vector2 Position
    {
        get
        {
            return transform.localPosition;
        }
        set
        {
            transform.localPosition = new Vector3(value.x, value.y, value.y);
        }
    }

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Keeps the depth on y after anything else moved the object, such as a tween.
    /// </summary>
    protected virtual void UpdateVisual()
    {
        Position = Position;
    }

    public void SetPositionWithoutPhysics(Vector2 pos)
    {
        Position = pos;
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
