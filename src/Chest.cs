/*
 * Hits count only while the chest is in the Appear state. Switching to Used on the breaking hit
 * makes every later hit return at once.
 */
using UnityEngine;

/// <summary>
/// 箱子，每次被击中掉1点血，血为0时破碎
/// </summary>
public class Chest : DroppableItem
{
    public int Hp;

    public void BeAttacked(ICanAttack attacker, BaseCharacter.AttackSourceEnum attackSource)
    {
        if (_State != StateEnum.Appear)
        {
            return;
        }

        Hp--;
        if (Hp <= 0)
        {
            _State = StateEnum.Used;
            if (_Animator)
            {
                _Animator.SetTrigger("ItemChest_Delete");
            }

            // 确保能在动画中显示，然后再删除
            Destroy(gameObject, 1);
        }
    }
}
