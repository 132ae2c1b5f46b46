/*
 * Runs a timed effect on its own game object: TakeEffect stamps start and end against GameRealTime
 * and calls the subclass effect, and Update ends the buff once that end passes. Ending and
 * replacement both disable the component, run their hook and destroy the object; only ending
 * reports to GameManager.
 */
using UnityEngine;

//Buff基类
//Buff作为游戏对象移除场景
public abstract class BaseBuff : MonoBehaviour {

    //开始时间
    public float StartTime
    {
        private set;
        get;
    }
    //结束时间
    public float EndTime
    {
        private set;
        get;
    }

    //开始Buff效果
    public void TakeEffect(float duration)
    {
        StartTime = GameManager.GameRealTime;
        EndTime = StartTime + duration;

        _TakeEffect();
    }

    //执行具体的效果
    protected abstract void _TakeEffect();

    //被新的Buff代替
    public void BeReplaced()
    {
        this.enabled = false;
        DidBeReplaced();
        Destroy(gameObject);
    }

    protected abstract void DidBeReplaced();


    //终止Buff效果
    public void EndEffect()
    {
        this.enabled = false;
        _EndEffect();
        GameManager.Instance.DidEndBuff(this);
        Destroy(gameObject);
    }

    protected abstract void _EndEffect();

    /// <summary>
    /// EndTime is 0 until TakeEffect runs, so TakeEffect must come before the first Update.
    /// </summary>
    protected void Update()
    {
        if (GameManager.GameRealTime >= EndTime)
        {
            EndEffect();
        }
    }
}
