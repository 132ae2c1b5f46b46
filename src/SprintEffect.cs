using Evterel.Math;
using UnityEngine;

/// <summary>
/// 疾跑刀光，跟着角色走
/// </summary>
public class SprintEffect : MonoBehaviour
{
    public int Id;

    private Transform _follow;
    private Vector2 _displacement;

    public void Initialize(Vector2 pos, Transform follow, Vector2 displacement, int id, Player player)
    {
        transform.localPosition = pos.ToVector3(pos.y);
        _follow = follow;
        _displacement = displacement;
        Id = id;
    }

    private void LateUpdate()
    {
        // The effect stays where it last was if the followed transform was never given or has been
        // destroyed.
        if (_follow)
        {
            // This runs in LateUpdate, so the followed transform's moves from this frame are
            // already applied.
            Vector2 pos = _follow.localPosition.ToVector2() + _displacement;
            transform.localPosition = pos.ToVector3(pos.y);
        }
    }
}
