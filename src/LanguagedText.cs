using UnityEngine;
using UnityEngine.UI;

public class LanguagedText : MonoBehaviour
{
    // The key the inspector gives the text; shown when it starts, until SetText changes it.
    [SerializeField] private LocalizeKeys m_key;

    private void Start()
    {
        SetText(m_key);
    }

    public void SetText(LocalizeKeys key)
    {
        GetComponent<Text>().text = LocalizationManager.Instance.GetString(key);
    }
}
