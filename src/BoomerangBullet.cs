/*
 * Slows by Decceleration each scaled second until Speed turns negative and the bullet flies back,
 * spinning SelfRotatingRate turns per second; it is destroyed once reverse speed exceeds the
 * starting speed.
 */
using UnityEngine;
using Evterel.Math;

/// <summary>
/// 巨布狐的回旋镖
/// </summary>
public class BoomerangBullet : Bullet
{   
    private float _startSpeed;
    public float Decceleration = 20;   
    public float SelfRotatingRate = 2;

    void Start()
    {
        _startSpeed = Speed;
    }

    protected override void _Update()
    {
        Speed -= Decceleration * Time.deltaTime * TimeScale;
        ArtContent.transform.localEulerAngles = ArtContent.transform.localEulerAngles.AddV3Z(360 * SelfRotatingRate * Time.deltaTime * TimeScale);

        if (-Speed > _startSpeed)
        {
            DestroySelf();
        }
    }
}
