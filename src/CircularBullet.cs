/*
 * Turns Direction clockwise each frame with centripetal acceleration v²/r, so the bullet circles
 * at radius OrbitRadius; e.g. Speed 480 and radius 960 turn it half a radian per second.
 */
using UnityEngine;

/// <summary>
/// 会绕圈的子弹
/// </summary>
public class CircularBullet : Bullet
{
    public float OrbitRadius = 960;

    protected override void _Update()
    {
        float centripetalAcceleration = Speed * Speed / OrbitRadius;

        // 子弹的可动方向：行进方向顺时针旋转
        Vector2 directionRotatedAngle = new Vector2(Direction.y, -Direction.x);

        Direction += directionRotatedAngle * centripetalAcceleration * Time.deltaTime * TimeScale / Speed;
        Direction = Direction.normalized;
    }
}
