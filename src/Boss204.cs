/*
 * Enemy that walks back to its starting position after each attack and runs its enemy AI only
 * while parked there. Its walking speed is 0 while parked; DidFinishAttack sends it home at
 * RunSpeed, and it parks again within 0.1 units.
 */
using UnityEngine;

public class Boss204 : EnemyCharacter
{
    private Vector2 _oriPosition;
    private bool _readyOnOriPosition;

    protected override float CurRunSpeed
    {
        get
        {
            return _readyOnOriPosition ? 0 : RunSpeed;
        }
    }

    private void Start()
    {
        _oriPosition = Position;
        TargetPos = _oriPosition;
    }

    protected override void UpdateAI()
    {
        if (_readyOnOriPosition)
        {
            base.UpdateAI();
        }
        else
        {
            if (Vector2.Distance(TargetPos, Position) < 0.1f)
            {
                _readyOnOriPosition = true;
            }
        }
    }

    protected override void DidFinishAttack()
    {
        base.DidFinishAttack();
        _readyOnOriPosition = false;
        TargetPos = _oriPosition;
    }
}
