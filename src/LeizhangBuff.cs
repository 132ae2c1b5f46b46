/*
 * Forces the player's Leizhang with a MainData buff value rounded to an integer, and forces it off
 * when the buff ends.
 */
using UnityEngine;

//惊雷一击Buff，开启时间：点击一次，2秒内有效 Result：第一次行动（攻击或者翻滚）后，自机怨念降低60点，若怨念不足60，则伤害吸收为0点。
//可叠加
public class LeizhangBuff : BaseBuff
{
	const int BuffId = 3;

	protected override void _TakeEffect()
	{
		GameManager.Instance.MyPlayer.ForceUseLeizhang(Mathf.RoundToInt(MainData.GetNumberOfBuff(BuffId, 0)));
	}

	protected override void DidBeReplaced()
	{
	}

	protected override void _EndEffect()
	{
		GameManager.Instance.MyPlayer.ForceEndLeizhang();
	}
}
