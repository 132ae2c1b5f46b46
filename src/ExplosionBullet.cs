/*
 * Bullet that, ExplosionTime seconds of game time after Start, spawns eight sub-bullets fanned
 * around its current direction and destroys itself. Each sub-bullet is initialized with this
 * bullet's Owner, so it takes the owner's damage, then moved to this bullet's position.
 */
using Evterel.Math;
using UnityEngine;

/// <summary>
/// 爆炸出子弹的子弹
/// </summary>
public class ExplosionBullet : Bullet
{
    public GameObject SubBulletPrefab;
    public float ExplosionTime = 2;

    private float _respawnTime;

    void Start()
    {
        _respawnTime = GameManager.GameTime;
    }

    protected override void _Update()
    {
        if (GameManager.GameTime >= _respawnTime + ExplosionTime)
        {
            Explode();
            DestroySelf();
        }
    }

    private void Explode()
    {
        for (int i = 0; i < 8; i++)
        {
            // 设置旋转角度（角度制转弧度制），以原方向为中心每隔45度一发
            float radianAngle = (i - 3.5f) * 45f * Mathf.Deg2Rad;
            // 要旋转的方向
            float X = Direction.x;
            float Y = Direction.y;
            //要返回的方向（目标方向）
            float a = Mathf.Cos(radianAngle);
            float b = Mathf.Sin(radianAngle);
            Vector2 targetDirection = new Vector2(X * a - Y * b, X * b + Y * a);

            // 创建小炮弹
            var bullet = PrefabHelper.InstantiateAndReset<Bullet>(SubBulletPrefab, GameManager.Instance.GameContainer);
            bullet.Initialize(Owner, targetDirection);
            bullet.Position = Position;
        }
    }
}
