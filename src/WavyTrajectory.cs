/*
 * Fires bullets one at a time as a coroutine. Their angle swings back and forth around the given
 * direction like a cosine wave over time, so the stream of shots weaves from side to side.
 */
using Evterel.Math;
using System.Collections;
using UnityEngine;

public class WavyTrajectory : BaseTrajectory
{
    public int ArrowNumber = 12;
    public float WaveAngle = 60;
    public float WavePeriod = 2;
    public float ArrowTimeBetweenTwo = 0.2f;

    public override IEnumerator Shooting(BaseCharacter attacker, Vector2 direction, GameObject bulletPrefab, Transform gameContainer)
    {
        for (int i = 0; i < ArrowNumber; i++)
        {
            // Uses i * ArrowTimeBetweenTwo as each shot's nominal firing time, so the wave's
            // period is in seconds. With the defaults, the offset is +30 degrees at shot 0, -30
            // degrees at shot 5 (after 1 second, half a period) and +30 degrees again at shot 10.
            float theta = WaveAngle * 0.5f * Mathf.Cos(Mathf.PI * 2 * i * ArrowTimeBetweenTwo / WavePeriod) * Mathf.Deg2Rad;

            var x = direction.x;
            var y = direction.y;

            var cos = Mathf.Cos(theta);
            var sin = Mathf.Sin(theta);

            // Rotates the direction by theta using the standard 2D rotation matrix.
            Vector2 curDir = new Vector2(x * cos - y * sin, x * sin + y * cos);
            var bullet = PrefabHelper.InstantiateAndReset<Bullet>(bulletPrefab, gameContainer);
            bullet.Initialize(attacker, curDir);
            yield return new WaitForSeconds(ArrowTimeBetweenTwo);
        }
    }
}
