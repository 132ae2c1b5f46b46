/*
 * Plays the thunder sound and starts the player's Leiqie move when the buff takes effect; ending
 * calls EndLeiqie, while replacement does nothing extra.
 */
using UnityEngine;

//雷切快速闪现Buff
//持续时间：瞬时效果
//不能与自己叠加，使用时若Buff在场，则把旧的Buff去掉，开启新的Buff
public class LeiqieBuff : BaseBuff {

	protected override void _TakeEffect ()
	{
		//为了确保与角色朝向一致，请在使用雷切BUFF之前先确定角色朝向
		Player thePlayer = GameManager.Instance.MyPlayer;

		AudioHolder.PlayAudio(AudioHolder.Instance.SoundThunderAppear);

		thePlayer.UseLeiqie();
	}





	protected override void DidBeReplaced()
	{
	}

	protected override void _EndEffect ()
	{
        GameManager.Instance.MyPlayer.EndLeiqie();
    }
}
