using System;
using System.Collections;
using UnityEngine;

public class Timer
{
    /// <summary>
    /// Runs the action once after the delay, as a coroutine of context (so it is dropped when
    /// context is deactivated first).
    /// </summary>
    public static void Schedule(MonoBehaviour context, float seconds, Action action)
    {
        context.StartCoroutine(Run(seconds, action));
    }

    private static IEnumerator Run(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
