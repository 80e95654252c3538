/*
 * Keeps the child page of fatherOfPages that matches the selected tab active, and stores the
 * selection in the static LastPage so it survives scene loads. Awake restores the tab, reports it
 * and picks the status bar style. Start shows the matching page and subscribes to toggles.
 * OnToggle swaps pages, reports the new page and restyles the bar.
 */
using UnityEngine;

public class PageTabToggle : MonoBehaviour
{
    [SerializeField]
    private Transform fatherOfPages;
    [SerializeField]
    private TabToggles tabSystem;

    /// <summary>
    /// Static, so it outlives this component; ModelsScroll reads it to decide whether to use the
    /// white overlay.
    /// </summary>
    public static int LastPage;
    public static bool GameOver = false;
    #region UnityFunctions

    private void Awake()
    {
        // If page 1 was open when GameOver was set, the restore falls back to page 0; the flag is
        // cleared on every Awake, so it affects one load only.
        if (LastPage == 1 && GameOver)
            LastPage = 0;
        GameOver = false;
        tabSystem.Awake_SetCurrent(LastPage);
        EventManager.ScreenStatistics.SetActivePage(LastPage);
        // Page 2 uses the light bar, every other page the dark one.
        WindowsManager.Instance.BarStyle = LastPage == 2 ? StatusBarWrapper.Style.Light : StatusBarWrapper.Style.Dark;
        StatusBarWrapper.BarStyle(WindowsManager.Instance.BarStyle);
    }

    private void Start()
    {
        for(int i = 0; i < fatherOfPages.childCount; ++i) 
            fatherOfPages.GetChild(i).gameObject.SetActive(i == tabSystem.Current);
        tabSystem.OnToggle += OnToggle;
    }
    
    #endregion

    private void OnToggle(int index)
    {
        LastPage = index;
        EventManager.ScreenStatistics.SetActivePage(index);
        fatherOfPages.GetChild(tabSystem.Current).gameObject.SetActive(false);
        fatherOfPages.GetChild(index).gameObject.SetActive(true);
        // Page 0 has no case, so it keeps whatever BarStyle was set before.
        switch (index)
        {
            case 1:
                WindowsManager.Instance.BarStyle = StatusBarWrapper.Style.Dark;
                break;
            
            case 2:
                WindowsManager.Instance.BarStyle = StatusBarWrapper.Style.Light;
                EventManager.SendEvent(EventToken.moreTab_opened);
                break;
        }
        
        StatusBarWrapper.BarStyle(WindowsManager.Instance.BarStyle);
    }
}
