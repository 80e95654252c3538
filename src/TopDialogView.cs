using UnityEngine;

/// <summary>
/// Shows key in the top dialog's text once it changes.
/// </summary>
public class TopDialogView : MonoBehaviour
{
    public LocalizeKeys key;

    [SerializeField] private LanguagedText m_text;

    private LocalizeKeys m_shownKey;

    private void Awake()
    {
        m_shownKey = key;
    }

    private void Update()
    {
        if (key != m_shownKey)
        {
            m_shownKey = key;
            m_text.SetText(key);
        }
    }
}
