using UnityEngine;

/// <summary>
/// An item dropped on the field (pickable, chest or bomb).
/// </summary>
public class DroppableItem : InGameObject
{
    public enum StateEnum
    {
        Appear,
        Used,
    }

    protected StateEnum _State = StateEnum.Appear;
    protected Animator _Animator;

    protected override void Awake()
    {
        base.Awake();
        _Animator = ArtContent.GetComponent<Animator>();
    }
}
