/*
 * Laser that warns for one second with no size while a Laser effect plays, widens over 0.2 s to
 * 960 by 40, holds until 2.8 s, thins over the last 0.2 s and destroys itself at 3 s of game time.
 * The collider box follows the art size and is centered at half its length, so with
 * transform.right set to Direction it reaches forward from the origin.
 */
using Evterel.Math;
using UnityEngine;

/// <summary>
/// 激光子弹
/// </summary>
public class LaserBullet : Bullet
{
    private float _respawnTime;
    private BoxCollider2D _box;

    void Start()
    {
        _respawnTime = GameManager.GameTime;
        _box = GetComponent<BoxCollider2D>();
        var laser = Resources.Load<GameObject>("Game Effect/Laser");
        var go = PrefabHelper.InstantiateAndReset(laser, transform);
        Destroy(go, 4);
    }

    protected override void _Update()
    {
        transform.right = Direction;
        float t = GameManager.GameTime - _respawnTime;
        if (t <= 1)
        {
            ArtContent.transform.localScale = new Vector3(0, 1, 1);
            _box.size = new Vector2(0, 0);
            _box.center = new Vector2(_box.size.x * 0.5f, 0);
        }
        else if (t > 1 && t < 1.2f)
        {
            float r = (t-1)/0.2f;
            ArtContent.transform.localScale = new Vector3(Mathf.Lerp(0, 960, r), Mathf.Lerp(0, 40, r), 1);
            _box.size = new Vector2(Mathf.Lerp(0, 960, r), Mathf.Lerp(0, 40, r));
            _box.center = new Vector2(_box.size.x * 0.5f, 0);
        }
        else if (t >= 1.2f && t <= 2.8f)
        {
            ArtContent.transform.localScale = new Vector3(960,40, 1);
            _box.size = new Vector2(960, 40);
            _box.center = new Vector2(_box.size.x * 0.5f, 0);
        }
        else if (t > 2.8f && t < 3)
        {
            // e.g. t = 2.9 gives r = 0.5 and a height of 20.
            float r = (3 - t)/(0.2f);
            ArtContent.transform.localScale = new Vector3(960, Mathf.Lerp(0, 40, r), 1);
            _box.size = new Vector2(960, Mathf.Lerp(0, 40, r));
        }
        else
        {
            DestroySelf();
        }
    }
}
