/*
 * Base for shot patterns: each subclass returns a coroutine that fires bulletPrefab from the
 * attacker along a direction into the container.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 弹道：决定一次攻击怎样发出子弹
/// </summary>
public abstract class BaseTrajectory : MonoBehaviour
{
    public abstract IEnumerator Shooting(BaseCharacter attacker, Vector2 direction, GameObject bulletPrefab, Transform gameContainer);
}
