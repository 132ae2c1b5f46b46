/*
 * Turns on the Leiyingjifeng state: a tagged time-scale effect of unlimited standard duration,
 * player TimeScale 10, smear trails and a shared wind particle object. The tag is removed before
 * being added, so only one such effect stays active, and the buff's own EndTime ends it.
 * _EndEffect undoes each step in turn.
 */
using UnityEngine;
using Assets.Scripts.Game;

//雷影疾风Buff，开启时间：5秒  Result：增加角色移速，改变角色外形，3秒无法减速，另有不同的摄像机处理来产生慢镜头效果
//不可叠加
public class LeiyingjifengBuff : BaseBuff
{
	const int BuffId = 0;
	/// <summary>
	/// Static, so one particle object is shared across buff instances; _TakeEffect creates it only
	/// when missing.
	/// </summary>
	private static GameObject _Lizi;

	protected override void _TakeEffect()
	{
		GameManager.Instance.IsInLeiyingjifengState = true;
		// 如果场上有则移除之前的雷影疾风效果
		GameManager.RemoveTimeScaleEffect("Leiyingjifeng");

        GameManager.AddTimeScaleEffectWithStdDuration(GameManager.LeiyingjifengTimeScale, float.PositiveInfinity, "Leiyingjifeng");

		Player thePlayer = GameManager.Instance.MyPlayer;
		thePlayer.TimeScale = 10;
        
        //出现残影效果
        CharacterSmearCreator.BeginSmears(GameManager.Instance.MyPlayer);

		if (!_Lizi)
		{
			GameObject windLiziPrefab = Resources.Load<GameObject>("Game Effect/WindEffectLizi");
			_Lizi = Evterel.Math.PrefabHelper.InstantiateAndReset(windLiziPrefab, GameManager.Instance.GameContainer);
		}
	}




	protected override void DidBeReplaced()
	{
	}

	protected override void _EndEffect ()
	{
		GameManager.Instance.IsInLeiyingjifengState = false;
        GameManager.RemoveTimeScaleEffect("Leiyingjifeng");
        Player thePlayer = GameManager.Instance.MyPlayer;
		thePlayer.TimeScale = 1;
        Destroy(thePlayer.GetComponent<CharacterSmearCreator>());
		Destroy(_Lizi);
    }
}
