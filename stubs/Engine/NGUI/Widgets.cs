// Stand-in for the NGUI widgets and controls the scripts use (sprites, labels, toggles, inputs,
// panels, scroll views, the UI root): a plain replacement with only the members they call; the
// example host's "show" prints them as the screen.
using System;
using System.Linq;
using UnityEngine;

public class UISprite : MonoBehaviour
{
    public string spriteName;
    public int depth;
    float fillAmount_ = 1f;

    /// <summary>Clamped to 0..1.</summary>
    public float fillAmount
    {
        get { return fillAmount_; }
        set { fillAmount_ = Math.Clamp(value, 0f, 1f); }
    }
}

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
    public Color color = Color.white;
}

/// <summary>Sets its label's text from the string table, again on each language change.</summary>
public class UILocalize : MonoBehaviour
{
    public string key;

    void OnEnable()
    {
        OnLocalize();
    }

    void OnLocalize()
    {
        GetComponent<UILabel>().text = Localization.Get(key);
    }
}

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose change is being handled.</summary>
    public static UIToggle current;
    public bool value;

    public void Set(bool state)
    {
        value = state;
    }
}

/// <summary>Text typed into it sets value; savedAs names the key it is saved under.</summary>
public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
    public string savedAs = string.Empty;
}

public class UIPlayAnimation : MonoBehaviour
{
    /// <summary>The button whose animation is playing.</summary>
    public static UIPlayAnimation current;
}

public class UIRoot : MonoBehaviour
{
    public int activeHeight = 720;

    /// <summary>Calls the method on every active component under every UI root.</summary>
    public static void Broadcast(string funcName)
    {
        foreach (UIRoot root in EngineHost.ActiveObjects().Select(go => go.GetComponent<UIRoot>()).Where(r => r != null).ToList())
            EngineHost.BroadcastAll(root.gameObject, funcName);
    }
}

public class UIPanel : MonoBehaviour
{
    public delegate void OnClippingMoved(UIPanel panel);

    /// <summary>Offset of the clipped view from the panel's place; scrolling moves it.</summary>
    public Vector2 clipOffset;
    public OnClippingMoved onClipMove;

    public Transform cachedTransform
    {
        get { return transform; }
    }
}

/// <summary>Needs a UIPanel on the same object.</summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public Movement movement = Movement.Vertical;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// Moves the panel while its clipped view stays in place, so the content scrolls; the
    /// panel's onClipMove is told.
    /// </summary>
    public void MoveRelative(Vector3 relative)
    {
        UIPanel clip = panel;
        transform.localPosition = transform.localPosition + relative;
        clip.clipOffset = new Vector2(clip.clipOffset.x - relative.x, clip.clipOffset.y - relative.y);
        if (clip.onClipMove != null)
            clip.onClipMove(clip);
    }

    /// <summary>Nothing to do here: the callers move the panel back to the start themselves.</summary>
    public void ResetPosition()
    {
    }
}
