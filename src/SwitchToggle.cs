/*
 * Shows the on object and hides the off object for true, and does the reverse for false.
 */
using UnityEngine;

public class SwitchToggle : MonoBehaviour
{
    [SerializeField] private GameObject m_on;
    [SerializeField] private GameObject m_off;

    public void OnToggle(bool value)
    {
        m_on.SetActive(value);
        m_off.SetActive(!value);
    }
}
