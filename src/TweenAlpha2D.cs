using UnityEngine;

/// <summary>
/// Fades every SpriteRenderer under the object.
/// </summary>
public class TweenAlpha2D : UITweener
{
    public float from = 1;
    public float to = 1;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        float alpha = Mathf.Lerp(from, to, factor);
        foreach (var sr in GetComponentsInChildren<SpriteRenderer>())
        {
            var c = sr.color;
            c.a = alpha;
            sr.color = c;
        }
    }

    /// <summary>
    /// Fades from the current alpha to alpha.
    /// </summary>
    public static TweenAlpha2D Begin(GameObject go, float duration, float alpha)
    {
        var sr = go.GetComponentInChildren<SpriteRenderer>();
        float current = sr ? sr.color.a : 1;
        var tween = UITweener.Begin<TweenAlpha2D>(go, duration);
        tween.from = current;
        tween.to = alpha;
        return tween;
    }
}
