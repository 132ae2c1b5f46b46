/*
 * Bomb item that explodes once game time reaches EndTime, hitting Character-tagged targets,
 * slashable bullets and chests inside BombRange. Its damage comes from GameNumericsHolder in
 * Awake, the same for every dropper. After exploding it is destroyed one second later so the
 * delete animation can play, and it reports each target's hit direction as pointing away from the
 * bomb.
 */
using UnityEngine;
using Assets.Scripts.Game;

/// <summary>
/// 炸弹，伤害自己范围内的敌人，还有炸弹，还有箱子；但不伤害自己
/// </summary>
public class Bomb : DroppableItem, ICanAttack
{
    /// <summary>
    /// Game time of the explosion; LateUpdate fires once GameTime reaches it.
    /// </summary>
    public float EndTime;
    public int Damage;

    protected override void Awake()
    {
        base.Awake();

        // 伤害不随不同玩家变化
        Damage = GameNumericsHolder.Instance.BombAtk; 
    }

    private void LateUpdate()
    {
        if (GameManager.GameTime >= EndTime)
        {
            Explode();
        }
    }

    private void Explode()
    {
        // LateUpdate keeps calling Explode after the time passes; only the first call, made in
        // Appear, acts.
        if (_State != StateEnum.Appear)
        {
            return;
        }
        _State = StateEnum.Used;
        if (_Animator)
        {
            _Animator.SetTrigger("ItemBomb_Delete");
        }

        // 确保能在动画中显示，然后再删除
        Destroy(gameObject, 1);

        Debug.DrawRay(transform.position, Vector3.up * GameNumericsHolder.Instance.BombRange / 100, Color.yellow, 10);
        Debug.DrawRay(transform.position, Vector3.right * GameNumericsHolder.Instance.BombRange / 100, Color.yellow, 10);
        // 找到所有的可被击中的，与Character碰撞盒重叠的Collider
        Collider2D[] collider2Ds = Physics2D.OverlapCircleAll(transform.position, GameNumericsHolder.Instance.BombRange / 100f, 43520);
        Debug.LogWarning("炸弹爆炸,波及物体数:" + collider2Ds.Length + ", layerMask:" + 43520);
        foreach (var collider2D in collider2Ds)
        {
            // 如果重叠的Collider的角色，就造成伤害
            if (collider2D.tag == "Character")
            {
                var character = collider2D.GetComponent<BaseCharacter>();
                if (character)
                {
                    character.BeAttacked(this, BaseCharacter.AttackSourceEnum.Bomb);   
                }
            }
            // 如果重叠的是Bullet且可被击中，就打断之
            else if (collider2D.tag == "Bullet")
            {
                var bullet = collider2D.GetComponent<Bullet>();
                if (bullet && bullet.Slashable)
                {
                    bullet.DidBeSlashed();
                }
            }
            // 箱子
            else if (collider2D.tag == "Chest")
            {
                var chest = collider2D.GetComponent<Chest>();
                if (chest)
                {
                    chest.BeAttacked(this, BaseCharacter.AttackSourceEnum.Bomb);
                }
            }
        }
    }

    #region api
    /// <summary>
    /// 攻击另一人的方向
    /// </summary>
    public Vector2 GetAttackDirection(Vector2 defenserPos)
    {
        // Points from the bomb to the defender; a defender at the bomb's position gets a zero
        // vector.
        return (defenserPos - Position).normalized;
    }

    public int AttackDamage
    {
        get { return Damage; }
    }
    #endregion
}
