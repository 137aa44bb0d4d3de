// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenRotation) and EventDelegate: a plain
// replacement that plays over frame time and calls back when a play ends.
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
}

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    float factor;
    bool playing;
    bool forward;
    EventDelegate.Callback onFinished;

    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished = del;
    }

    public void PlayForward()
    {
        forward = true;
        playing = true;
    }

    public void PlayReverse()
    {
        forward = false;
        playing = true;
    }

    void Update()
    {
        if (!playing)
            return;
        factor += (forward ? 1f : -1f) * (duration > 0f ? Time.deltaTime / duration : 1f);
        bool end = forward ? factor >= 1f : factor <= 0f;
        if (end)
            factor = forward ? 1f : 0f;
        Sample(factor);
        if (end)
        {
            playing = false;
            if (onFinished != null)
                onFinished();
        }
    }

    protected abstract void Sample(float at);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float at)
    {
        transform.localPosition = Vector3.Lerp(from, to, at);
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float at)
    {
        transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, at));
    }
}
