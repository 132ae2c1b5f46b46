// Stand-in for NGUI's tweener and camera pieces (outside code): tweens run for real over their duration.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseOut,
    }

    public Method method = Method.Linear;
    public bool ignoreTimeScale = true;
    public float duration = 1f;
    private float _elapsed;

    protected abstract void OnUpdate(float factor, bool isFinished);

    private void Update()
    {
        _elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        // A zero duration reaches the end on the next Update here, while NGUI's
        // TweenPosition.Begin jumps there at once.
        float t = duration > 0 ? Mathf.Clamp01(_elapsed / duration) : 1f;
        OnUpdate(method == Method.EaseOut ? Mathf.Sin(t * Mathf.PI * 0.5f) : t, t >= 1f);
        if (t >= 1f)
        {
            enabled = false;
        }
    }

    /// <summary>Gets or adds the tween on the object and plays it from the start.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        var tween = go.GetComponent<T>();
        if (!tween)
        {
            tween = go.AddComponent<T>();
        }
        tween.duration = duration;
        tween._elapsed = 0;
        tween.enabled = true;
        return tween;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }
}

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;
    public static Vector2 lastTouchPosition;
    public static RaycastHit lastHit;
}
