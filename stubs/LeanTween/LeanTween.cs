// Stand-in for LeanTween (outside library): alpha tweens run over frames by a hidden runner object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();
    private static Runner TweenRunner;

    static LeanTween()
    {
        Engine.ResetHooks += () =>
        {
            Tweens.Clear();
            TweenRunner = null;
        };
    }

    /// <summary>Tweens the alpha of the Graphic on the RectTransform's GameObject.</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        Graphic graphic = rectTrans.GetComponent<Graphic>();
        return graphic == null
            ? Add(new LTDescr(rectTrans, () => 1f, _ => { }, to, time))
            : Add(new LTDescr(graphic, () => graphic.color.a, a => graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, a), to, time));
    }

    /// <summary>Tweens the alpha of a CanvasGroup.</summary>
    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        Add(new LTDescr(canvasGroup, () => canvasGroup.alpha, a => canvasGroup.alpha = a, to, time));

    /// <summary>Drops every tween without completing it.</summary>
    public static void cancelAll() => Tweens.Clear();

    public static void reset() => cancelAll();

    private static LTDescr Add(LTDescr tween)
    {
        if (!TweenRunner)
        {
            var go = new GameObject("~LeanTween") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(go);
            TweenRunner = go.AddComponent<Runner>();
        }

        Tweens.Add(tween);
        return tween;
    }

    private sealed class Runner : MonoBehaviour
    {
        private void Update()
        {
            foreach (LTDescr tween in Tweens.ToList())
            {
                if (!Tweens.Contains(tween))
                {
                    continue;
                }

                if (tween.Target == null)
                {
                    Tweens.Remove(tween);
                }
                else if (tween.Advance(tween.IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    Tweens.Remove(tween);
                    tween.OnComplete?.Invoke();
                }
            }
        }
    }
}

/// <summary>One running tween; the setters chain.</summary>
public class LTDescr
{
    internal readonly UnityEngine.Object Target;
    internal bool IgnoreTimeScale;
    internal Action OnComplete;
    private readonly Func<float> Get;
    private readonly Action<float> Set;
    private readonly float To, Time;
    private float Delay, Passed, From;
    private bool Started;

    internal LTDescr(UnityEngine.Object target, Func<float> get, Action<float> set, float to, float time)
    {
        Target = target;
        Get = get;
        Set = set;
        To = to;
        Time = time;
    }

    public LTDescr setDelay(float delay)
    {
        Delay = delay;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        IgnoreTimeScale = useUnScaledTime;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        OnComplete = onComplete;
        return this;
    }

    /// <summary>Moves the tween on by <paramref name="dt"/> seconds; true once it has reached its value.</summary>
    internal bool Advance(float dt)
    {
        Passed += dt;
        if (Passed < Delay)
        {
            return false;
        }

        if (!Started)
        {
            Started = true;
            From = Get();
        }

        float t = Time <= 0f ? 1f : Mathf.Clamp01((Passed - Delay) / Time);
        Set(t >= 1f ? To : From + (To - From) * t);
        return t >= 1f;
    }
}
