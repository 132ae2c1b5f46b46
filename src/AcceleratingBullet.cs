/*
 * Speeds the bullet up by Acceleration per scaled second each frame and clamps Speed at 600,
 * including a start speed above it.
 */
using UnityEngine;

public class AcceleratingBullet : Bullet
{
    public float Acceleration = 100;

    protected override void _Update()
    {
        if (Speed < 600)
        {
            Speed += Acceleration * Time.deltaTime * TimeScale;
        }

        if (Speed > 600)
        {
            Speed = 600;
        }
    }
}
