/*
 * Straight-moving projectile: each Update runs the subclass _Update hook, moves Position by
 * Direction times Speed scaled by delta time and TimeScale, checks the battle field bounds and
 * refreshes visuals. Initialize copies the owner's position and damage. Character-tagged trigger
 * contacts deal damage once per collider and destroy the bullet unless Penetrable. Leaving the
 * field disables the collider, drops the shadow and schedules destruction after one second.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 正方体的子弹
/// </summary>
public class Bullet : InGameObject, ICanAttack
{
    /// <summary>
    /// 如果射到墙外，经过1秒后会被移除场景
    /// </summary>
    private bool _outOfBattle;

    public const int LayerID = 11;


    public float Speed;
    /// <summary>
    /// 可不可以被玩家的斩击打飞
    /// </summary>
    public bool Slashable;

    /// <summary>
    /// 可不可以穿过角色碰撞盒，额外给boss的箭雨技能使用的
    /// </summary>
    public bool Penetrable;

    /// <summary>
    /// 用于（改变子弹发射方向等）
    /// </summary>
    public BaseCharacter Owner;
    public float VisualHeight;
    public GameObject ShadowContent;
    public Vector2 Direction;

    /// <summary>
    /// Never cleared here, so across its life the bullet hits each collider at most once, which
    /// matters for Penetrable bullets.
    /// </summary>
    public List<Object> CurAttackTouchedObjects;

    public bool AlwaysFaceToMovingDirection = true;

    /// <summary>
    /// 现在游戏容器里的所有子弹
    /// </summary>
    public static List<Bullet> BulletInContainerList
    {
        get
        {
            // Each access walks the container's children and builds a new list.
            return new List<Bullet>(GameManager.Instance.GameContainer.GetComponentsInChildren<Bullet>());
        }
    }

    public void Initialize(BaseCharacter owner, Vector2 direction)
    {
        Owner = owner;
        Position = owner.Position;
        Direction = direction.normalized;
        // Copies the owner's AtkDamage field, not its virtual AttackDamage, and keeps it even if
        // Owner later changes.
        AttackDamage = owner.AtkDamage;
        ArtContent.transform.localPosition = new Vector3(0, VisualHeight);
    }

    private void Start()
    {
        UpdateVisual();
    }

    protected void Update()
    {
        // The subclass hook runs before the move so its Speed or Direction changes apply this
        // frame.
        _Update();
        Position += Direction * Speed * Time.deltaTime * TimeScale;
        CheckInBound();
        UpdateVisual();
    }

    protected virtual void _Update()
    {
    }

    protected void CheckInBound()
    {
        if (!_outOfBattle && !GameManager.IsPointInsideBattleField(Position))
        {
            _outOfBattle = true;
            if (collider2D)
            {
                collider2D.enabled = false;
            }
            Invoke("DestroySelf", 1f);
        }
    }

    protected override void UpdateVisual()
    {
        base.UpdateVisual();
        if (AlwaysFaceToMovingDirection)
        {
            ArtContent.transform.right = Direction;
        }
        if (ShadowContent)
        {
            if (_outOfBattle)
            {
                Destroy(ShadowContent);
            }
            else
            {
                ShadowContent.transform.right = Direction;
            }
        }
    }

    // 该检测跟子弹的飞行方向垂直，所以自机不用旋转了
    protected void OnTriggerEnter2D(Collider2D other)
    {
        // Entry is handled like a stay; the touched list stops the two from hitting twice.
        OnTriggerStay2D(other);
    }

    // 该检测跟子弹的飞行方向垂直，所以自机不用旋转了
    protected void OnTriggerStay2D(Collider2D other)
    {
        // 打到人了
        if (other.tag == "Character")
        {
            var character = other.GetComponent<BaseCharacter>();
            // Characters that cannot be attacked are not recorded, so they can still be hit once
            // that changes.
            if (character && character.CanBeAttacked && !CurAttackTouchedObjects.Contains(other))
            {
                CurAttackTouchedObjects.Add(other);
                character.BeAttacked(this, BaseCharacter.AttackSourceEnum.Bullet);
                DidHitCharacter(character);
            }
        }
    }

    public void DidHitCharacter(BaseCharacter character)
    {
        if (!Penetrable)
        {
            DestroySelf();
        }
    }

    /// <summary>
    /// 箭被玩家的敲打高高飞起来
    /// </summary>
    public void DidBeSlashed()
    {
        GameManager.Instance.CreateArrowBrokenEffect(Position, VisualHeight);
        DestroySelf();
    }

    /// <summary>
    /// 被抢走：移到pos，归新主人
    /// </summary>
    public void BeChangeOwner(Vector2 pos, BaseCharacter newOwner)
    {
        Position = pos;
        Owner = newOwner;
    }

    /// <summary>
    /// 攻击方向
    /// </summary>
    /// <returns></returns>
    public Vector2 GetAttackDirection(Vector2 defenserPos)
    {
        return Direction.normalized;
    }

    public int AttackDamage { get; private set; }
}
