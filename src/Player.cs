using UnityEngine;

/// <summary>
/// 玩家操控的剑客
/// </summary>
public class Player : BaseCharacter
{
    private const float PushBackDistance = 30f;
    private const float HurtInvincibleTime = 0.5f;
    /// <summary>
    /// 雷切的刀光
    /// </summary>
    private const int LeiqieSprintEffectId = 4;

    /// <summary>
    /// 正在放大招，不受伤害
    /// </summary>
    public bool IsDurationSuperAtk;

    /// <summary>
    /// 捡到暗器时才加上
    /// </summary>
    public AnqiShooter AnqiShooter;

    private bool _isInLeiqie;
    private int _leizhangAbsorbLeft;

    public override int AttackDamage
    {
        get
        {
            return AtkDamage + MainData.GetDabaojianAtkDamageEnhance(RoundData.DabaojianLevel);
        }
    }

    protected override void UpdateAI()
    {
        CheckSlashHits((1 << EnemyDefenseLayerID) | (1 << 15));    // 敌人和箱子
    }

    /// <summary>
    /// 雷掌先吸收伤害，剩下的才扣血
    /// </summary>
    public override void BeAttacked(ICanAttack attacker, AttackSourceEnum attackSource)
    {
        if (IsInvincible || State == StateEnum.Die || IsDurationSuperAtk)
        {
            return;
        }
        var bullet = attacker as Bullet;
        if (bullet && bullet.Owner is Player)
        {
            return;
        }

        int damage = attacker.AttackDamage;
        int absorbed = Mathf.Min(damage, _leizhangAbsorbLeft);
        _leizhangAbsorbLeft -= absorbed;
        damage -= absorbed;
        if (damage <= 0)
        {
            return;
        }

        Vector2 dir = attacker.GetAttackDirection(Position);
        BeDamaged(dir, attackSource, damage);
        PushBack(dir, PushBackDistance);
        GameManager.Instance.DidPlayerHurt(this);
        BecomeInvicibleFor(HurtInvincibleTime);
    }

    /// <summary>
    /// The attack ring grows with the Dabaojian level. While Leiqie is on, the sprint shows the
    /// thunder effect.
    /// </summary>
    public override void DidAttack()
    {
        base.DidAttack();
        CurAtkRange = AtkRange + MainData.GetDabaojianAtkRangeEnhance(RoundData.DabaojianLevel);
        GameManager.Instance.CreateSprintEffect(Position, this, FaceDirection, _isInLeiqie ? LeiqieSprintEffectId : RoundData.DabaojianLevel);
        GameManager.Instance.CreateAtkEffect(Position, Direction);
    }

    protected override void DidFinishAttack()
    {
        base.DidFinishAttack();
        State = StateEnum.Stand;
    }

    /// <summary>
    /// 雷切：立即沿当前朝向闪电冲刺
    /// </summary>
    public void UseLeiqie()
    {
        _isInLeiqie = true;
        Attack(FaceDirectionVector);
    }

    public void EndLeiqie()
    {
        _isInLeiqie = false;
    }

    /// <summary>
    /// 雷掌：开启期间先吸收absorb点伤害
    /// </summary>
    public void ForceUseLeizhang(int absorb)
    {
        _leizhangAbsorbLeft = absorb;
    }

    public void ForceEndLeizhang()
    {
        _leizhangAbsorbLeft = 0;
    }

    /// <summary>
    /// Buffs act through their own classes, so the player has nothing more to do here.
    /// </summary>
    public void DidUseBuff(int buffId)
    {
    }

    public void DidEndBuff(int buffId)
    {
    }
}
