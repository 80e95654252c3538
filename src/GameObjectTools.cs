using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

public static class GameObjectTools
{
    /// <summary>
    /// Calls the action once a frame with the part of the time passed, 0 to 1, and with 1 last.
    /// </summary>
    public static async Task CycleAsync(float seconds, Action<float> action)
    {
        for (var time = 0f; time < seconds; time += Time.deltaTime)
        {
            action(time / seconds);
            await Awaiters.NextFrame;
        }
        action(1f);
    }

    public static IEnumerator CycleCoroutine(float seconds, Action<float> action)
    {
        for (var time = 0f; time < seconds; time += Time.deltaTime)
        {
            action(time / seconds);
            yield return null;
        }
        action(1f);
    }

    public static GameObject InstantiateGameObject(GameObject gameObject, Transform parent, bool worldPositionStays)
    {
        return Object.Instantiate(gameObject, parent, worldPositionStays);
    }
}
