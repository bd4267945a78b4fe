// Stand-in for the LeanTween library: position and value tweens with their easing, stepped each
// frame by the host's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only linear and easeInOutQuart exist here, while the library's LeanTweenType has many more ease
/// curves.
/// </summary>
public enum LeanTweenType { linear, easeInOutQuart }

public class LTDescr
{
    internal float from, to, time, passed;
    internal LeanTweenType ease;
    internal Action<float> onUpdate;

    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

    // Returns false once the tween has ended.
    internal bool Step(float deltaTime)
    {
        passed = Math.Min(passed + deltaTime, time);
        float t = time <= 0 ? 1 : passed / time;
        if (ease == LeanTweenType.easeInOutQuart)
            t = t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
        onUpdate?.Invoke(from + (to - from) * t);
        return passed < time;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> running = new List<LTDescr>();

    static LeanTween()
    {
        Runtime.Pump += () => running.RemoveAll(tween => !tween.Step(Time.deltaTime));
    }

    public static LTDescr value(float from, float to, float time)
    {
        var tween = new LTDescr { from = from, to = to, time = time };
        running.Add(tween);
        return tween;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = gameObject.transform.position;
        return value(0, 1, time).setOnUpdate(t => {
            if (gameObject != null) gameObject.transform.position = from + (to - from) * t;
        });
    }
}
