/*
 * Attackers expose their damage and an attack direction given a defender's position.
 */
using UnityEngine;

public interface ICanAttack
{
    int AttackDamage { get; }
    Vector2 GetAttackDirection(Vector2 defenserPos);
}
