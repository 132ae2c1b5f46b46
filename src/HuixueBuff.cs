/*
 * Heals the local player over two seconds of game time by a MainData buff value rounded to an
 * integer. Each frame adds the rounded-up share due so far, and after the two seconds any
 * remainder is topped up.
 */
using UnityEngine;
using System.Collections;

//泉涌回血Buff，开启时间：2秒 result:使玩家回复数值泉涌回血效果
//不可叠加
public class HuixueBuff : BaseBuff {
	const int BuffId = 0;

	protected override void _TakeEffect ()
	{
		Player thePlayer = GameManager.Instance.MyPlayer;
		StartCoroutine(EffectCoroutine(thePlayer, Mathf.RoundToInt(MainData.GetNumberOfBuff(BuffId, 0))));
	}

	// 增加2秒
	IEnumerator EffectCoroutine(Player player, int hpToAdd)
	{
		int lastAdded = 0;
		float startTime = GameManager.GameTime;
		while (true)
		{
			float gt = GameManager.GameTime;
			if (gt > startTime + 2f)
			{
				break;
			}

			// e.g. a total of 10 at 0.5 s gives ceil(0.25 × 10) = 3, so 3 is added if nothing was
			// given before.
			int shouldAdded = Mathf.CeilToInt((gt - startTime) / 2 * hpToAdd);
			if (shouldAdded > lastAdded)
			{
				GameManager.Instance.PlayerAddHp(shouldAdded - lastAdded);
				lastAdded = shouldAdded;
			}
			yield return new WaitForEndOfFrame();
		}
		if (hpToAdd > lastAdded)
		{
			GameManager.Instance.PlayerAddHp(hpToAdd - lastAdded);
		}
	}

	protected override void DidBeReplaced ()
	{
	}

	protected override void _EndEffect ()
	{
	}
	
}
