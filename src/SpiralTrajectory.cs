/*
 * Fires bullets one at a time as a coroutine, each rotated further around the given direction.
 * This sweeps a fan across the target, with a fixed pause after each shot, including the last.
 */
using Evterel.Math;
using System.Collections;
using UnityEngine;

public class SpiralTrajectory : BaseTrajectory
{
    public int ArrowNumber = 12;
    public float ArrowIntervalAdjoin = 18;
    public float ArrowTimeBetweenTwo = 0.2f;

    public override IEnumerator Shooting(BaseCharacter attacker, Vector2 direction, GameObject bulletPrefab, Transform gameContainer)
    {
        for (int i = 0; i < ArrowNumber; i++)
        {
            // Centres the sweep on the direction. With 12 bullets and 18 degrees, the offsets run
            // from -99 to +99 degrees in 18-degree steps, from the negative side to the positive
            // side.
            float theta = (i - (ArrowNumber - 1) * 0.5f) * ArrowIntervalAdjoin * Mathf.Deg2Rad;

            var x = direction.x;
            var y = direction.y;

            var cos = Mathf.Cos(theta);
            var sin = Mathf.Sin(theta);

            Vector2 curDir = new Vector2(x * cos - y * sin, x * sin + y * cos);
            var bullet = PrefabHelper.InstantiateAndReset<Bullet>(bulletPrefab, gameContainer);
            bullet.Initialize(attacker, curDir);
            yield return new WaitForSeconds(ArrowTimeBetweenTwo);
        }
    }
}
