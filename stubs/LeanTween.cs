// A small working replacement for the LeanTween library, not the library: linear move and scale
// tweens, run each frame by game time from a runner object kept across scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal bool scale;
    internal Vector2? from;
    internal Vector2 to;
    internal float time, delay, elapsed;
    internal Action onComplete;

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new();
    static LeanTween runner;

    public static LTDescr move(GameObject gameObject, Vector2 to, float time) => Add(new LTDescr { target = gameObject, to = to, time = time });

    public static LTDescr scale(GameObject gameObject, Vector2 to, float time) => Add(new LTDescr { target = gameObject, to = to, time = time, scale = true });

    static LTDescr Add(LTDescr tween)
    {
        if (runner == null)
        {
            GameObject holder = new GameObject("~LeanTween");
            DontDestroyOnLoad(holder);
            runner = holder.AddComponent<LeanTween>();
        }
        tweens.Add(tween);
        return tween;
    }

    // A tween starts from where its object is once the delay ends, ends on the exact target, then
    // calls back once; a tween of a destroyed object stops.
    void Update()
    {
        foreach (LTDescr tween in tweens.ToList())
        {
            if (tween.target == null)
            {
                tweens.Remove(tween);
                continue;
            }
            Transform t = tween.target.transform;
            tween.elapsed += Time.deltaTime;
            if (tween.elapsed < tween.delay)
            {
                continue;
            }
            tween.from ??= tween.scale ? t.localScale : t.position;
            float part = (tween.elapsed - tween.delay) / tween.time;
            Vector2 value = part < 1 ? tween.from.Value + (tween.to - tween.from.Value) * part : tween.to;
            if (tween.scale)
            {
                t.localScale = value;
            }
            else
            {
                t.position = value;
            }
            if (part >= 1)
            {
                tweens.Remove(tween);
                tween.onComplete?.Invoke();
            }
        }
    }
}
