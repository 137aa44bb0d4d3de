// Stand-in for the iTween library: MoveTo and ScaleTo move an object there over the given seconds,
// frame by frame. A plain replacement with only the calls the scripts make.
using System;
using UnityEngine;

public class iTween : MonoBehaviour
{
    bool scale;
    Vector3 start;
    Vector3 target;
    float seconds;
    float elapsed;

    public static void MoveTo(GameObject go, Vector3 position, float time)
    {
        Begin(go, false, go.transform.position, position, time);
    }

    public static void ScaleTo(GameObject go, Vector3 scale, float time)
    {
        Begin(go, true, go.transform.localScale, scale, time);
    }

    static void Begin(GameObject go, bool scale, Vector3 start, Vector3 target, float time)
    {
        iTween tween = go.AddComponent<iTween>();
        tween.scale = scale;
        tween.start = start;
        tween.target = target;
        tween.seconds = time;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float at = seconds > 0 ? Math.Min(1f, elapsed / seconds) : 1f;
        Vector3 value = Vector3.Lerp(start, target, at);
        if (scale)
            transform.localScale = value;
        else
            transform.position = value;
        if (at >= 1f)
            Destroy(this);
    }
}
