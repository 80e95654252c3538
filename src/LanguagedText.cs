using UnityEngine;
using UnityEngine.UI;

public class LanguagedText : MonoBehaviour
{
    public void SetText(LocalizeKeys key)
    {
        GetComponent<Text>().text = LocalizationManager.Instance.GetString(key);
    }
}
