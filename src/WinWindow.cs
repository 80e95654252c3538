using UnityEngine;

/// <summary>
/// The tutorial's win window; TutorialManager plays its animation and calls nothing of it.
/// </summary>
public class WinWindow : MonoBehaviour
{
}
