using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of toggles, one tab each (no ToggleGroup). OnToggle is raised while Current still holds
/// the previous tab; a tap on the current tab raises OnToggleRepeat and keeps it on.
/// </summary>
public class TabToggles : MonoBehaviour
{
    public event Action<int> OnToggle;
    public event Action<int> OnToggleRepeat;

    [SerializeField] private Toggle[] m_toggles;

    private bool m_changing;

    public int Current { get; private set; }

    private void Awake()
    {
        for (var i = 0; i < m_toggles.Length; i++)
        {
            var index = i;
            m_toggles[i].onValueChanged.AddListener(isOn => OnValueChanged(index, isOn));
        }
    }

    // Shows the current tab's content (the toggles' wiring) once the tabs' contents have started.
    private void Start()
    {
        m_changing = true;
        for (var i = 0; i < m_toggles.Length; i++)
        {
            m_toggles[i].onValueChanged.Invoke(i == Current);
        }
        m_changing = false;
    }

    public void Awake_SetCurrent(int index)
    {
        m_changing = true;
        Current = index;
        for (var i = 0; i < m_toggles.Length; i++)
        {
            m_toggles[i].isOn = i == index;
        }
        m_changing = false;
    }

    private void OnValueChanged(int index, bool isOn)
    {
        if (m_changing)
        {
            return;
        }

        m_changing = true;
        if (index == Current)
        {
            m_toggles[index].isOn = true;
            OnToggleRepeat?.Invoke(index);
        }
        else if (isOn)
        {
            OnToggle?.Invoke(index);
            m_toggles[Current].isOn = false;
            Current = index;
        }
        m_changing = false;
    }
}
