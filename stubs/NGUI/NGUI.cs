// Stand-in for the NGUI user-interface plug-in: widgets hold their state, listeners get the clicks the host
// delivers, tweens and SpringPanel move over scaled time, Localization reads the CSV. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public float alpha { get => color.a; set => color.a = value; }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName;
    float fill = 1;
    public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
    float fill = 1;
    public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

/// <summary>
/// Empty in this stub: NGUI's UIButton also holds onClick delegates and hover and press colours,
/// none of which exist here.
/// </summary>
public class UIButton : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
    public Vector2 clipOffset;
    public float alpha = 1;
}

/// <summary>
/// Empty here, so children are never laid out; NGUI's UIGrid arranges its children in rows and
/// columns.
/// </summary>
public class UIGrid : MonoBehaviour { }

/// <summary>
/// Empty here, with none of the dragging, momentum or clipping that NGUI's UIScrollView has.
/// </summary>
public class UIScrollView : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

/// <summary>The render-queue helper: holds its target widget.</summary>
public class RenderQueueModifier : MonoBehaviour
{
    public UIWidget m_target;
}

/// <summary>One listener per GameObject; raises onClick(its own GameObject) when a click reaches the object.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    void OnClick() { onClick?.Invoke(gameObject); }

    public static UIEventListener Get(GameObject go) => go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
}

public static class UICamera
{
    /// <summary>
    /// Returns Camera.main; in NGUI this gives the camera of the event-handling UICamera component,
    /// which is a MonoBehaviour there, not a static class.
    /// </summary>
    public static Camera mainCamera => Camera.main;
}

public static class NGUITools
{
    public static AudioSource PlaySound(AudioClip clip) => PlaySound(clip, 1, 1);
    public static AudioSource PlaySound(AudioClip clip, float volume) => PlaySound(clip, volume, 1);
    /// <summary>
    /// Plays nothing and returns null; NGUI's PlaySound plays the clip through an AudioSource and
    /// returns that source.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch) => null;
}

/// <summary>Springs its own transform's local position toward target, then disables itself.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10;

    /// <summary>
    /// Moves only this transform; NGUI's SpringPanel also shifts the panel's clipOffset and can
    /// raise an onFinished callback.
    /// </summary>
    void Update()
    {
        float step = 1 - Mathf.Exp(-strength * Time.deltaTime);
        transform.localPosition = Vector3.LerpUnclamped(transform.localPosition, target, step);
        if ((transform.localPosition - target).magnitude < 0.01f)
        {
            transform.localPosition = target;
            enabled = false;
        }
    }
}

/// <summary>Base of the tweens: moves from→to (or back) over duration after delay, in scaled time.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }
    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1;
    float factor;
    float startAt = -1;
    bool forward = true;

    void OnEnable() { if (startAt < 0) startAt = Time.time + delay; }
    void OnDisable() { startAt = -1; }

    public void Play() => Play(true);
    public void PlayForward() => Play(true);
    public void PlayReverse() => Play(false);
    public void Play(bool forward)
    {
        this.forward = forward;
        startAt = Time.time + delay;
        enabled = true;
    }

    void Update()
    {
        if (startAt < 0) startAt = Time.time + delay;
        if (Time.time < startAt) return;
        // Always scaled time here: NGUI's tweens have an ignoreTimeScale flag, on by default, so
        // they keep running while Time.timeScale is zero.
        float step = duration > 0 ? Time.deltaTime / duration : 1;
        factor = Mathf.Clamp01(factor + (forward ? step : -step));
        Sample(factor);
        if (forward ? factor >= 1 : factor <= 0)
        {
            if (style == Style.Once) { enabled = false; startAt = -1; }
            else if (style == Style.Loop) factor = forward ? 0 : 1;
            else forward = !forward;
        }
    }

    void Sample(float f)
    {
        // BounceIn and BounceOut fall through to linear here; NGUI gives them a bounce curve.
        float t = method == Method.EaseIn ? f * f : method == Method.EaseOut ? 1 - (1 - f) * (1 - f) : method == Method.EaseInOut ? (f < 0.5f ? 2 * f * f : 1 - 2 * (1 - f) * (1 - f)) : f;
        OnUpdate(t);
    }
    protected abstract void OnUpdate(float t);

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        var tw = go.GetComponent<T>() ?? go.AddComponent<T>();
        tw.duration = duration; tw.delay = 0; tw.factor = 0; tw.forward = true; tw.style = Style.Once;
        tw.startAt = Time.time; tw.enabled = true;
        return tw;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void OnUpdate(float t)
    {
        transform.localPosition = Vector3.LerpUnclamped(from, to, t);
    }
}
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void OnUpdate(float t) => transform.localScale = Vector3.LerpUnclamped(from, to, t);
}
public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;
    protected override void OnUpdate(float t)
    {
        float a = from + (to - from) * t;
        foreach (var w in GetComponents<UIWidget>()) w.alpha = a;
        foreach (var p in GetComponents<UIPanel>()) p.alpha = a;
    }
}
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;
    protected override void OnUpdate(float t) { foreach (var w in GetComponents<UIWidget>()) w.color = Color.Lerp(from, to, t); }
}
public class TweenHeight : UITweener
{
    public int from = 100, to = 100;
    protected override void OnUpdate(float t) { var w = GetComponent<UIWidget>(); if (w != null) w.height = Mathf.RoundToInt(from + (to - from) * t); }
    public static TweenHeight Begin(UIWidget widget, float duration, int height)
    {
        var tw = Begin<TweenHeight>(widget.gameObject, duration);
        tw.from = widget.height; tw.to = height;
        if (duration <= 0) { widget.height = height; tw.enabled = false; }
        return tw;
    }
}
public class TweenWidth : UITweener
{
    public int from = 100, to = 100;
    protected override void OnUpdate(float t) { var w = GetComponent<UIWidget>(); if (w != null) w.width = Mathf.RoundToInt(from + (to - from) * t); }
    public static TweenWidth Begin(UIWidget widget, float duration, int width)
    {
        var tw = Begin<TweenWidth>(widget.gameObject, duration);
        tw.from = widget.width; tw.to = width;
        if (duration <= 0) { widget.width = width; tw.enabled = false; }
        return tw;
    }
}

/// <summary>Reads a CSV whose first row is "KEY,Language1,Language2,..."; language picks the column, Get returns the key when it has no text.</summary>
public static class Localization
{
    static readonly Dictionary<string, string[]> table = new Dictionary<string, string[]>();
    static string[] languages = new string[0];
    static int column = -1;
    static string lang = "English";

    public static string language
    {
        get => lang;
        set { lang = value; column = Array.IndexOf(languages, value); if (column < 0 && languages.Length > 0) column = 0; }
    }

    public static bool LoadCSV(TextAsset asset, bool merge = false)
    {
        if (asset == null) return false;
        if (!merge) table.Clear();
        var rows = ParseCsv(asset.text);
        if (rows.Count == 0) return false;
        languages = rows[0].Skip(1).ToArray();
        foreach (var r in rows.Skip(1).Where(r => r.Length > 0 && r[0] != "")) table[r[0]] = r.Skip(1).ToArray();
        language = lang;
        return true;
    }

    public static string Get(string key)
    {
        if (key != null && table.TryGetValue(key, out var vals) && column >= 0)
        {
            string v = column < vals.Length ? vals[column] : "";
            if (string.IsNullOrEmpty(v) && vals.Length > 0) v = vals[0];
            if (!string.IsNullOrEmpty(v)) return v.Replace("\\n", "\n");
        }
        return key;
    }

    static List<string[]> ParseCsv(string text)
    {
        var rows = new List<string[]>();
        var row = new List<string>();
        var cell = new System.Text.StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else cell.Append(c);
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(cell.ToString()); cell.Clear();
                rows.Add(row.ToArray()); row.Clear();
            }
            else cell.Append(c);
        }
        if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row.ToArray()); }
        return rows;
    }
}
