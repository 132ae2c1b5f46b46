/*
 * Boss that teleports to a random position instead of taking a hit, at most once per 2.5 seconds
 * of game time; hits inside that window after a teleport go to the normal enemy handling.
 */
using UnityEngine;

public class Boss202 : EnemyCharacter{
	
	// 无敌时间
	private const float VincibleTime = 2.5f;

	// 上次瞬移的时间
	private float _lastShunyiTime = Mathf.NegativeInfinity;

	/// <summary>
	/// boss会瞬移
	/// </summary>
	public override void BeAttacked (ICanAttack attacker, AttackSourceEnum attackSource)
	{
		if (GameManager.GameTime > _lastShunyiTime + VincibleTime)
		{
			if (Animator)
			{
				ClearTrigger();
				Animator.SetTrigger("Avoid");
			}
			Position = GameManager.GetRandomPos();
			_lastShunyiTime = GameManager.GameTime;
		}
		else
		{
			base.BeAttacked (attacker, attackSource);
		}
	}
}
