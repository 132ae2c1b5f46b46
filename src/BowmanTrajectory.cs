/*
 * Fires a single bullet straight along the attacker's own facing, ignoring the direction argument,
 * and ends the coroutine at once.
 */
using Evterel.Math;
using System.Collections;
using UnityEngine;

public class BowmanTrajectory : BaseTrajectory
{
    public override IEnumerator Shooting(BaseCharacter attacker, Vector2 direction, GameObject bulletPrefab, Transform gameContainer)
    {
        var bullet = PrefabHelper.InstantiateAndReset<Bullet>(bulletPrefab, gameContainer);
        bullet.Initialize(attacker, attacker.Direction);
        yield break;
    }
}
