/*
 * Shifts and resizes this UI RectTransform vertically once, at start, to clear the iOS status bar
 * and home indicator. Start reads both heights from ScreenTools only on iOS and converts them from
 * screen pixels to root canvas units. It then applies them through PositionAdd and SizeAdd
 * according to the public flags. With onlyIPhoneX set, non-iPhones and devices flagged LessIphoneX
 * are left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class IPhoneXSpacing : MonoBehaviour
{
    RectTransform rt;

    void Start()
    {
        rt = GetComponent<RectTransform>();

        var top = 0f;
        var bottom = 0f;

        if (onlyIPhoneX)
        {
            if (!DeviceTools.IsIphone || DeviceTools.LessIphoneX)
                return;
        }        

        if (DeviceTools.IsIos)
        {
            top = ScreenTools.GetStatusBarHeight;
            bottom = ScreenTools.GetHomeIndicatorHeight;
        }

        // Converts pixels to canvas units: a root height of 1920 on a 2436-pixel screen turns a
        // 132-pixel bar into about 104 units.
        top *= rt.root.GetComponent<RectTransform>().rect.height / Screen.height;
        bottom *= rt.root.GetComponent<RectTransform>().rect.height / Screen.height;

        if (onlySize)
        {
            if (this.top)
                SizeAdd(top);

            if (this.bottom)
                SizeAdd(bottom);
        }
        else
        {
            if (this.top)
            {
                PositionAdd(-top);

                if (anchored)
                {
                    // Combined with the earlier shift, the net move is -top*pivot.y, so the top
                    // edge drops by top and the bottom edge stays put.
                    SizeAdd(-top);
                    PositionAdd(top * (1 - rt.pivot.y));
                }
            }

            if (this.bottom)
            {
                PositionAdd(bottom);

                if (anchored)
                {
                    SizeAdd(-bottom);
                    // Likewise, the bottom edge rises by bottom and the top edge stays put.
                    PositionAdd(-bottom * rt.pivot.y);
                }
            }
        }
    }

    void PositionAdd(float value)
    {
        var v = rt.anchoredPosition;
        v.y += value;
        rt.anchoredPosition = v;
    }

    void SizeAdd(float value)
    {
        var v = rt.sizeDelta;
        v.y += value;
        rt.sizeDelta = v;
    }

    // Properties

    public bool top;
    public bool bottom;
    public bool onlySize;
    public bool anchored = true;
    public bool onlyIPhoneX;

}
