/*
 * A MonoBehaviour whose Start method does nothing.
 */
using UnityEngine;

public class ImageRecover : MonoBehaviour
{
    void Start ()
    {
    }
}
