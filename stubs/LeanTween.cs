// Stand-in for LeanTween, the tweening library: a tween sets its end value once its delay and time
// (simulated seconds) are up, then runs its onComplete. Easing is not drawn.
using System;
using UnityEngine;

public class LTDescr
{
    internal float delay;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setEaseOutElastic()
    {
        return this;
    }

    public LTDescr setEaseInOutElastic()
    {
        return this;
    }
}

public static class LeanTween
{
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Tween(time, () => gameObject.transform.localScale = to);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Tween(time, () => gameObject.transform.localPosition.x = to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Tween(time, () => gameObject.transform.localPosition.y = to);
    }

    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Vector3 from = gameObject.transform.localRotation.eulerAngles;
        return Tween(time, () => gameObject.transform.localRotation = Quaternion.Euler(from.x + axis.x * add, from.y + axis.y * add, from.z + axis.z * add));
    }

    static LTDescr Tween(float time, Action end)
    {
        LTDescr tween = new LTDescr();
        float start = Engine.Time;
        Engine.Wait(() =>
        {
            if (Engine.Time < start + tween.delay + time)
            {
                return false;
            }
            end();
            if (tween.onComplete != null)
            {
                tween.onComplete();
            }
            return true;
        });
        return tween;
    }
}
