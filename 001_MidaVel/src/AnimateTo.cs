/*
 * Moves an Animatable to a position along one of the UI animations (AnimationLibrary.UI), or
 * plays the animation in place when no position is given. The animation's name is not read: each
 * one plays as an eased move (Curves.smooth) of DURATION seconds. onStart runs as the
 * animation starts, before anything moves, and onUpdate after each step. The position is a world
 * position, or a local one when local is set.
 */
using System;
using System.Collections;
using UnityEngine;

public class AnimateTo : ObjectAnimation
{
    private const float DURATION = 0.8f;

    private readonly Vector3? position;
    private readonly Animatable animatable;
    private readonly Action onUpdate;
    private readonly Action onStart;
    private readonly bool local;

    public AnimateTo(Vector3 position, Animatable animatable, string animation, Action onUpdate = null, Action onStart = null, bool local = false)
    {
        this.position = position;
        this.animatable = animatable;
        this.onUpdate = onUpdate;
        this.onStart = onStart;
        this.local = local;
    }

    public AnimateTo(Animatable animatable, string animation, Action onStart)
    {
        this.animatable = animatable;
        this.onStart = onStart;
    }

    protected override IEnumerator Animate()
    {
        if (onStart != null)
        {
            onStart();
        }

        Vector3 from = local ? animatable.transform.localPosition : animatable.transform.position;
        Vector3 to = position ?? from;

        for (float t = 0f; t < 1f; t += Time.deltaTime / DURATION)
        {
            SetPosition(Vector3.LerpUnclamped(from, to, Curves.Instance.smooth.Evaluate(t)));
            if (onUpdate != null)
            {
                onUpdate();
            }
            yield return null;

            // The object may be destroyed while it moves.
            if (animatable == null)
            {
                yield break;
            }
        }

        SetPosition(to);
    }

    private void SetPosition(Vector3 value)
    {
        if (local)
        {
            animatable.transform.localPosition = value;
        }
        else
        {
            animatable.transform.position = value;
        }
    }
}
