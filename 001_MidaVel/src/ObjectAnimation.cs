/*
 * An animation of an Animatable. Play runs it as a coroutine of the given MonoBehaviour (it stops
 * with that behaviour); callback runs once the animation has finished.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class ObjectAnimation
{
    public Action callback;

    public void Play(MonoBehaviour runner)
    {
        runner.StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        yield return Animate();

        if (callback != null)
        {
            callback();
        }
    }

    protected abstract IEnumerator Animate();
}
