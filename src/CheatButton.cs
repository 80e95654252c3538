/*
 * Hides its game object as soon as the component wakes.
 */
using UnityEngine;

public class CheatButton : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
