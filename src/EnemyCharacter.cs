using UnityEngine;

/// <summary>
/// 敌人：追着目标跑，靠近后准备、攻击、僵直
/// </summary>
public class EnemyCharacter : BaseCharacter
{
    private const float PushBackDistance = 30f;

    public BaseCharacter TargetCharacter;

    /// <summary>
    /// 100起是小兵，200起是BOSS
    /// </summary>
    public int Id;

    private float _atkReadyStartTime;

    /// <summary>
    /// Only the player's attacks hurt enemies. The hurt callbacks come before the damage, so a
    /// killing hit is already counted in the combo when the kill is scored, and the push back is
    /// recorded for the drops.
    /// </summary>
    public override void BeAttacked(ICanAttack attacker, AttackSourceEnum attackSource)
    {
        if (State == StateEnum.Die)
        {
            return;
        }
        var bullet = attacker as Bullet;
        if (bullet && !(bullet.Owner is Player))
        {
            return;
        }

        Vector2 dir = attacker.GetAttackDirection(Position);
        PushBack(dir, PushBackDistance);
        GameManager.Instance.DidEnemyCharacterHurt(this);
        if (Id / 100 == 2)
        {
            GameManager.Instance.DidBossHurt(this);
        }
        if (attackSource == AttackSourceEnum.Slash)
        {
            GameManager.Instance.DidHurtEnemyBySlash();
        }
        BeDamaged(dir, attackSource, attacker.AttackDamage);
    }

    protected override void UpdateAI()
    {
        if (!TargetCharacter)
        {
            return;
        }
        switch (State)
        {
            case StateEnum.Stand:
            case StateEnum.Run:
                TargetPos = TargetCharacter.Position;
                if (AtkCooldown && Vector2.Distance(TargetCharacter.Position, Position) <= WatchRange)
                {
                    State = StateEnum.AtkReady;
                    Direction = (TargetCharacter.Position - Position).normalized;
                    _atkReadyStartTime = Time.time;
                }
                break;
            case StateEnum.AtkReady:
                if (Time.time - _atkReadyStartTime >= AtkReadyTime)
                {
                    Attack((TargetCharacter.Position - Position).normalized);
                }
                break;
            case StateEnum.Attack:
                CheckSlashHits(1 << PlayerDefenseLayerID);
                break;
        }
    }

    /// <summary>
    /// BaseCharacter.Update releases the freeze after AtkFreezedTime.
    /// </summary>
    protected override void DidFinishAttack()
    {
        base.DidFinishAttack();
        State = StateEnum.Freeze;
        _freezeStartTime = Time.time;
    }
}
