/*
 * EnsureCoroutineStopped stops a stored coroutine and nulls the caller's field through ref, so
 * repeated calls do nothing. CreateAnimationRoutine starts a coroutine that reports progress once
 * a frame and ends with exactly 1, then onComplete.
 */
using System;
using System.Collections;
using UnityEngine;

public static class UtilsClass
{
    public static void EnsureCoroutineStopped(MonoBehaviour owner, ref Coroutine routine)
    {
        if (routine != null)
        {
            owner.StopCoroutine(routine);
            routine = null;
        }
    }

    /// <summary>
    /// Calls progress with 0 to 1 over duration seconds of game time, then onComplete.
    /// </summary>
    public static Coroutine CreateAnimationRoutine(MonoBehaviour owner, float duration, Action<float> progress, Action onComplete)
    {
        return owner.StartCoroutine(AnimationRoutine(duration, progress, onComplete));
    }

    private static IEnumerator AnimationRoutine(float duration, Action<float> progress, Action onComplete)
    {
        // Progress is elapsed / duration before each frame: with duration 1 and 0.25 s frames it
        // reports 0, 0.25, 0.5 and 0.75, then 1. A duration of 0 or less skips the loop and
        // reports only 1.
        for (float elapsed = 0; elapsed < duration; elapsed += Time.deltaTime)
        {
            progress(elapsed / duration);
            yield return null;
        }
        progress(1);
        onComplete();
    }
}
