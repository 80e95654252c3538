using UnityEngine;

/// <summary>
/// One tutorial piece: the fill that is dragged, its outline and its current scale.
/// </summary>
public class TutorialUIpolygons : MonoBehaviour
{
    public SpriteRenderer fill;
    public SpriteRenderer outline;
    public float scale = 1;
}
