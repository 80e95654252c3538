/*
 * When a tab on the main TabToggles is selected again, scrolls the ModelsScroll lists for that tab
 * by calling their OnToggle.
 */
using UnityEngine;

public class TabRepeatScrollToTop : MonoBehaviour
{
    [SerializeField] private ModelsScroll[] _scrolls1, _scrolls2;
    [SerializeField]
    private TabToggles[] _tabToggles;
    [SerializeField]
    private TabToggles _tabTogglesMain;

    public int setValue = 1;

    private void Start()
    {
        _tabTogglesMain.OnToggleRepeat += OnTabRepeat;
    }

    private void OnTabRepeat(int tab)
    {
        // The tab must be a valid index into _tabToggles; only tabs 0 and 1 have lists.
        if (_tabToggles.Length > tab && tab >= 0)
        {
            if (tab == 0)
                foreach (var t in _scrolls1)
                    if (t != default)
                        t.OnToggle(setValue + 1);
            if (tab == 1)
                foreach (var t in _scrolls2)
                    if (t != default)
                        t.OnToggle(setValue);
        }
    }
}
