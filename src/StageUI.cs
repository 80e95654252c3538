/*
 * Drives one stage marker in a horizontal row: it lays the marker out, builds a ring of rotated
 * segment lines, and switches between future, current and completed looks. CheckStandart and
 * InitPosition share the 127-unit spacing, so its result is meant to be passed into InitPosition.
 * InitSegmentLines fills the lines array that SetStage, SetCompleted and SetFuture read. Each
 * public Animate method starts a coroutine and returns a time in seconds the caller can wait on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StageUI : MonoBehaviour
{
    [SerializeField]
    private Sprite active;

    [SerializeField]
    private Sprite future;

    [SerializeField]
    private Image mainSprite;

    [SerializeField]
    private Image completed;

    [SerializeField]
    private Image current;

    [SerializeField]
    private GameObject complete;

    [SerializeField]
    private RectTransform line;

    [SerializeField]
    private RectTransform[] lines;

    [SerializeField]
    private GameObject centerPoint;

    private RectTransform thisRectTr;

    private void Awake()
    {
        if (thisRectTr == null)
        {
            thisRectTr = GetComponent<RectTransform>();
        }
    }

    public bool CheckStandart(int indexCount)
    {
        // Calling Awake here caches the RectTransform even if Unity has not yet run Awake on this
        // object.
        Awake();
        var parent = thisRectTr.parent.GetComponent<RectTransform>();
        // For example, indexCount 5 gives 4 gaps of 127, so 508; a wider parent is shrunk to 508
        // and true is returned, while a narrower one is left alone and false is returned.
        var size = 127 * (indexCount - 1);
        var standart = parent.rect.width > size;
        if (standart)
        {
            parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
        }
        return standart;
    }

    public void InitPosition(int index, int indexCount, bool standart)
    {
        thisRectTr = GetComponent<RectTransform>();

        if (standart)
        {
            thisRectTr.anchorMin = new Vector2(.5f, thisRectTr.anchorMin.y);
            thisRectTr.anchorMax = new Vector2(.5f, thisRectTr.anchorMax.y);
            // Centres the row on the parent: with 5 stages index 0 lands at -254 and index 4 at
            // 254, spanning the 508 width CheckStandart set.
            var posX = (index - (indexCount - 1) / 2.0f) * 127.0f;
            thisRectTr.anchoredPosition = new Vector2(posX,thisRectTr.anchoredPosition.y);
        }
        else
        {
            // Otherwise stages spread evenly across the parent by anchor, so index 2 of 5 gets
            // anchor 0.5.
            var newAnchor = index / (indexCount - 1.0f);
            thisRectTr.anchorMin = new Vector2(newAnchor, thisRectTr.anchorMin.y);
            thisRectTr.anchorMax = new Vector2(newAnchor, thisRectTr.anchorMax.y);
        }
    }

    public void InitSegmentLines(int segmentCount)
    {
        lines = new RectTransform[segmentCount];
        for (var i = 0; i < segmentCount; i++)
        {
            // Negative angles turn clockwise, so 4 segments give 0, -90, -180 and -270 degrees.
            var lineRotation = ((float)(-360 * i)) / segmentCount;
            var newLine = line;
            // The serialized line itself becomes the first entry; further lines are clones under
            // the same parent, moved last so they draw on top.
            if (i > 0)
            {
                newLine = GameObjectTools.InstantiateGameObject(line.gameObject, line.parent, true).GetComponent<RectTransform>();
                newLine.SetAsLastSibling();
            }
            newLine.localRotation = Quaternion.Euler(0, 0, lineRotation);
            lines[i] = newLine;
        }
    }

    public void SetStage(int currentSegment, int segmentCount)
    {
        // The current fill runs one segment ahead of the completed fill, so segment 1 of 4 gives
        // 0.25 and 0.5.
        completed.fillAmount = ((float)currentSegment) / segmentCount;
        current.fillAmount = ((float)(currentSegment + 1)) / segmentCount;
        SetLinesView(currentSegment);
    }

    public void SetCompleted()
    {
        centerPoint.SetActive(false);
        completed.fillAmount = 1;
        current.fillAmount = 0;
        complete.SetActive(true);
        // Completed markers shrink to 51 and sit 23 units left of the current marker's place;
        // SetFuture puts future ones 23 units right.
        thisRectTr.sizeDelta = Vector2.one * 51.0f;
        thisRectTr.anchoredPosition = new Vector2(-23.0f, thisRectTr.anchoredPosition.y);
        for (var i = 0; i < lines.Length; i++)
        {
            lines[i].gameObject.SetActive(false);
        }
    }

    public void SetFuture()
    {
        centerPoint.SetActive(false);
        completed.fillAmount = 0;
        current.fillAmount = 0;
        complete.SetActive(false);
        mainSprite.sprite = future;
        thisRectTr.sizeDelta = Vector2.one * 51.0f;
        thisRectTr.anchoredPosition = new Vector2(23.0f, thisRectTr.anchoredPosition.y);
        for (var i = 0; i < lines.Length; i++)
        {
            lines[i].gameObject.SetActive(false);
        }
    }

    public void SetCurrent()
    {
        centerPoint.SetActive(true);
        complete.SetActive(false);
        mainSprite.sprite = active;
        thisRectTr.sizeDelta = Vector2.one * 96.0f;
        thisRectTr.anchoredPosition = new Vector2(0, thisRectTr.anchoredPosition.y);
    }

    private void SetLinesView(int segment)
    {
        // Colour channels are written as 0–255 and divided by 255 into Unity's 0–1 range.
        lines[0].gameObject.SetActive(true);
        lines[0].GetComponent<Image>().color = new Color(20, 37, 55, 255) / 255;
        for (var i = 1; i < segment; i++)
        {
            lines[i].gameObject.SetActive(false);
        }
        for (var i = segment; i < lines.Length && i <= segment+1; i++)
        {
            lines[i].gameObject.SetActive(true);
            lines[i].GetComponent<Image>().color = new Color(20, 37, 55, 255) / 255;
        }
        for (var i = segment+2; i < lines.Length; i++)
        {
            lines[i].gameObject.SetActive(true);
            lines[i].GetComponent<Image>().color = new Color(206, 212, 221, 255) / 255;
            // Light lines move to the start of the sibling order so they draw beneath the dark
            // ones.
            lines[i].SetSiblingIndex(0);
        }
    }

    public float AnimateSet()
    {
        var animTime = 0.4f;
        StartCoroutine(AnimateSetCoroutine(animTime));
        // The coroutine fades in for 0.2 s, pauses 0.1 s and fades out for 0.2 s, so 0.5 s covers
        // all of it.
        return animTime + 0.1f;
    }

    public float AnimateComplete(int vector)
    {
        var animTime = 0.4f;
        // Same 0.5 s total here: a 0.2 s fade-in, a 0.1 s pause and a 0.2 s shrink.
        StartCoroutine(AnimateComplete(animTime, vector));
        return animTime + 0.1f;
    }

    public float AnimateCompletePrevius(int vector)
    {
         var animTimeAnim = 0.2f;
         var delay = 0.3f;
        StartCoroutine(AnimateCompletePrevius(delay, animTimeAnim, vector));
        // The returned 0.5 s includes the 0.3 s delay.
        return animTimeAnim + delay;
    }

    public float AnimateNow(float delay)
    {
        var animTimeAnim = 0.2f;
        StartCoroutine(AnimateNow(delay, animTimeAnim));
        // Only the 0.2 s animation time is returned; the caller must add its own delay to know
        // when the marker finishes growing.
        return animTimeAnim;
    }

    private IEnumerator AnimateCompletePrevius(float delay, float time, int vector)
    {
        yield return new WaitForSeconds(delay);
        var delta = 0.0f;
        while (delta < 1.0f)
        {
            // Lerping from the current position each frame makes the move ease out; the assignment
            // after the loop snaps to the exact end point.
            thisRectTr.anchoredPosition = Vector2.Lerp(thisRectTr.anchoredPosition, new Vector2(vector * 22.5f, 0), delta);
            complete.SetActive(true);
            delta += Time.deltaTime / time;
            yield return null;
        }
        // The sign of vector picks the side: 1 ends at x 22.5 and -1 at -22.5.
        thisRectTr.anchoredPosition = new Vector2(vector * 22.5f, 0);
    }

    private IEnumerator AnimateNow(float delay, float time)
    {
        yield return new WaitForSeconds(delay);
        var delta = 0.0f;
        mainSprite.sprite = active;
        while (delta < 1.0f)
        {
            // Grows from 51 to 96 as delta goes from 0 to 1.
            thisRectTr.sizeDelta = Vector3.one * (51.0f + 45.0f * delta);
            thisRectTr.anchoredPosition = Vector2.Lerp(thisRectTr.anchoredPosition, Vector2.zero,delta);
            delta += Time.deltaTime / time;
            yield return null;
        }
        thisRectTr.sizeDelta = Vector3.one * 96.0f;
        thisRectTr.anchoredPosition = Vector3.zero;
        yield return null;
    }

    private IEnumerator AnimateComplete(float time, int vector)
    {
        float delta = 0;
        // Halving time makes each of the two phases last half of the requested duration.
        time = time / 2;
        while (delta < 1.0f)
        {
            completed.color = new Color(1, 1, 1, delta);
            delta += Time.deltaTime / time;
            yield return null;
        }
        completed.color = Color.white;
        yield return new WaitForSeconds(.1f);
        mainSprite.sprite = future;
        delta = 0.0f;

        while (delta < 1.0f)
        {
            // Shrinks from 96 back to 51 while moving toward the side chosen by the sign of
            // vector.
            thisRectTr.sizeDelta = Vector3.one * (96.0f - 45.0f * delta);
            thisRectTr.anchoredPosition = Vector2.Lerp(thisRectTr.anchoredPosition, new Vector2(vector * 22.5f, 0),delta);
            complete.SetActive(true);
            delta += Time.deltaTime / time;
            yield return null;
        }
        thisRectTr.sizeDelta = Vector3.one * 51.0f;
        thisRectTr.anchoredPosition = new Vector2(vector * 22.5f, 0);
        yield return null;
    }

    private IEnumerator AnimateSetCoroutine(float time)
    {
        float delta = 0;
        time = time / 2;
        while (delta < 1.0f)
        {
            completed.color = new Color(1, 1, 1, delta);
            delta += Time.deltaTime / time;
            yield return null;
        }
        yield return new WaitForSeconds(.1f);

        delta = 0;
        while (delta < 1.0f)
        {
            completed.color = new Color(1, 1, 1, 1-delta);
            delta += Time.deltaTime / time;
            yield return null;
        }
        // Unlike AnimateComplete, this ends with the completed overlay fully transparent, so it
        // shows only during the pulse.
        completed.color = Color.clear;
    }
}
