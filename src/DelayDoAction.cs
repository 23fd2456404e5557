/*
 * Static coroutine helpers: one runs an action after a delay, the other disables an object's
 * BoxCollider for a set time and then re-enables it.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 定时要做的事
/// </summary>
public class DelayDoAction : MonoBehaviour
{
    public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action?.Invoke();
    }

    /// <summary>
    /// 防止重复点击
    /// </summary>
    /// <param name="time"></param>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static IEnumerator PreventDuplicateClicks(float time, GameObject obj)
    {
        // These run only through StartCoroutine, and obj must have a BoxCollider.
        obj.GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(time);
        obj.GetComponent<BoxCollider>().enabled = true;
    }
}
