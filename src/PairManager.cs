/*
 * A virtualised two-column list: a pool of at most ten PairUI rows, two images each, is recycled
 * as the content moves, so only a window of the image list has live UI. InitManager stores layout
 * metrics and markers; InitImages sizes the content for all rows, builds the pool and fills it.
 * OnScroll, which ModelsScroll.OnToggle and OnEnable call, moves rows from one end of the window
 * to the other. The pool is used as a ring, and WorkData objects are cached by image key in a
 * static dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class PairManager : MonoBehaviour
{
    [SerializeField]
    private PairUI _prefabPair;
    [SerializeField]
    private VerticalLayoutGroup grid;
    [SerializeField]
    private RectTransform copySize;
    public Transform left, right;
    public RectTransform top { get; private set; }
    public RectTransform bottom { get; private set; }

    /// <summary>
    /// Pool size, min(10, rows); dinamicImageCount is twice that, the number of images the window
    /// covers.
    /// </summary>
    private int dinamicPairCount;
    private int dinamicImageCount;

    /// <summary>
    /// Row spacing and row height, used for every row's y offset: -(space + row * (cell + space)).
    /// </summary>
    private float space, cell;

    /// <summary>
    /// startIndex is the even image index of the row at the top of the window; startPairIndex is
    /// the pool slot that shows it.
    /// </summary>
    private int startIndex;
    private int startPairIndex;

    private PairUI[] _pairs;
    private List<ImageInfo> _images;
    /// <summary>
    /// Static cache keyed by image Key, shared by every PairManager and emptied when any one of
    /// them is destroyed.
    /// </summary>
    public static Dictionary<string,WorkData> _works;

    private RectTransform m_content;
    
    ModelsScroll.Types m_modelsScrollsTypes;

    #region Init

    public void InitManager(Transform fTop, Transform fBottom, ModelsScroll.Types modelsScrollType)
    {
        m_content = transform as RectTransform;

        top = fTop as RectTransform;
        bottom = fBottom as RectTransform;

        space = grid.spacing;
        cell = _prefabPair.rect.sizeDelta.y;

        startIndex = 0;
        startPairIndex = 0;

        m_modelsScrollsTypes = modelsScrollType;
    }

    private void InitPairs(int countPairs)
    {
        dinamicPairCount = 10;
        _pairs = null;

        // Removes rows from an earlier build but keeps the prefab and any child whose name
        // contains "top ".
        foreach (Transform tra in transform)
            if (tra != _prefabPair.transform && !tra.name.Contains("top "))
                Destroy(tra.gameObject);

        if (countPairs < dinamicPairCount)
            dinamicPairCount = countPairs;

        dinamicImageCount = dinamicPairCount * 2;

        // Content height fits every row: 5 rows, spacing 10 and height 200 give 10 + 5 * 210 =
        // 1060.
        var size = space + countPairs * (cell + space);

        m_content.sizeDelta = new Vector2(m_content.sizeDelta.x, size);
        m_content.anchoredPosition = Vector2.zero;

        // The optional copySize rect is given the same height and reset in the same way.
        if (copySize)
        {
            copySize.sizeDelta = new Vector2(copySize.sizeDelta.x, size);
            copySize.anchoredPosition = Vector2.zero;
        }
        
        _pairs = new PairUI[dinamicPairCount];
        for (int i = 0; i < dinamicPairCount; i++)
        {
            _pairs[i] = Instantiate(_prefabPair, transform, false);
            _pairs[i].rect.anchoredPosition = -new Vector2(0, space + i * (cell + space));
            _pairs[i].gameObject.SetActive(true);
            _pairs[i].InitManager(this);
        }
    }

    public async Task InitImages(List<ImageInfo> images)
    {
        _images = images;
        // Row count rounds up: 7 images give 4 rows, the last row holding one image.
        InitPairs((images.Count + 1) / 2);

        if (_works == null)
            _works = new Dictionary<string, WorkData>();

        // Fills slot i with images 2i and 2i+1, one row per frame; SetPair is not awaited, so rows
        // can finish loading in any order.
        for (int i = 0; i < dinamicPairCount; i++)
        {
            SetPair(i, i * 2);
            await Awaiters.NextFrame;
        }
    }

    /// <summary>
    /// Loads the work data for workIndex and workIndex+1 into a pool slot, then moves the slot to
    /// row workIndex/2, e.g. workIndex 6 goes to row 3. Callers do not wait for it to finish.
    /// </summary>
    private async void SetPair(int pairInd, int workIndex)
    {
        ModelUI first = _pairs[pairInd].models[0];
        ModelUI second = _pairs[pairInd].models[1];

        first.SetModelsScroll(m_modelsScrollsTypes);
        second.SetModelsScroll(m_modelsScrollsTypes);

        first.StartWait();
        second.StartWait();

        first.gameObject.SetActive(true);
        WorkData wd0 = await GetWorkData(workIndex);
        first.SetWork(wd0);
        // With an odd image count the last row hides its second cell.
        if (workIndex + 1 < _images.Count)
        {
            second.gameObject.SetActive(true);
            WorkData wd1 = await GetWorkData(workIndex + 1);
            second.SetWork(wd1);
        }
        else
            second.gameObject.SetActive(false);

        _pairs[pairInd].rect.anchoredPosition = -new Vector2(0, space + (workIndex / 2) * (cell + space));
    }

    /// <summary>
    /// Out-of-range indexes are logged and return null. Otherwise the lookup order is the cache,
    /// then a fresh completed WorkData for tutorials, then the saved work, then a new WorkData.
    /// </summary>
    private async Task<WorkData> GetWorkData(int index)
    {
        if (_images.Count <= index || index < 0)
        {
            DDebug.LogError("bad index of list imageInfos");
            return null;
        }
        WorkData wd = null;
        if (_works.ContainsKey(_images[index].Key))
            wd = _works[_images[index].Key];
        if (wd == null)
        {
            // Tutorial keys always get a completed WorkData, whatever the saves say.
            if (_images[index].Key.Contains("tutorial"))
            {
                wd = new WorkData(_images[index].Key, false);
                wd.SetCompleted();
            }
            else
                wd = MainManager.Instance.SavedWorksList.Saves.ContainsKey(_images[index].Key) ? MainManager.Instance.SavedWorksList.WorkOfImageId(_images[index].Key) ?? new WorkData(_images[index].Key, false) : new WorkData(_images[index].Key, false);
            wd.ImageInfo = _images[index];
        }

        // Writing the result back makes later recycling of this image reuse the same object.
        _works[_images[index].Key] = wd;
        return wd;
    }

    #endregion

    private void OnEnable()
    {
        // _pairs is still null until InitImages has run.
        if (_pairs != null)
            OnScroll(Vector2.zero);
    }

    public void OnScroll(Vector2 ignore)
    {
        if (_pairs.Length == 0)
            return;

        float waitScrollTime = 0f;
        // A first row whose top marker is below the viewport's top marker leaves a gap above, so
        // earlier rows are needed; the bottom check works the same way at the other end.
        bool top = _pairs[startPairIndex].top.position.y < this.top.position.y + waitScrollTime;
        var lastPairIndex = DecPair(startPairIndex);
        bool bottom = _pairs[lastPairIndex].bottom.position.y > this.bottom.position.y - waitScrollTime;
        
        while (top)
        {
            if (startIndex == 0) break;
            Decrement();
            top = _pairs[startPairIndex].top.position.y < this.top.position.y;
        }

        while (bottom)
        {
            // Stops once the window reaches the last image: with 20 images and a 20-image window,
            // 0 + 20 > 19, so no step is taken.
            if (startIndex + dinamicImageCount > _images.Count - 1) break;
            Increment();
            lastPairIndex = DecPair(startPairIndex);
            bottom = _pairs[lastPairIndex].bottom.position.y > this.bottom.position.y;
        }
    }

    /// <summary>
    /// Reuses the ring slot before startPairIndex, the window's last row, for the row above the
    /// window.
    /// </summary>
    private void Decrement()
    {
        startPairIndex = DecPair(startPairIndex);

        startIndex -= 2;
        SetPair(startPairIndex, startIndex);
        _pairs[startPairIndex].viewTime = 0f;
    }

    /// <summary>
    /// Reuses the old first row's slot for the row after the window's end: with startIndex going
    /// from 0 to 2 and a 20-image window, workIndex is 2 + 20 - 2 = 20, which is row 10.
    /// </summary>
    private void Increment()
    {
        startIndex += 2;

        int workIndex = startIndex + dinamicImageCount - 2;
        SetPair(startPairIndex, workIndex);
        _pairs[startPairIndex].viewTime = 0f;

        startPairIndex = IncPair(startPairIndex);
    }

    /// <summary>
    /// Wraps around the ring, so 0 becomes dinamicPairCount - 1.
    /// </summary>
    private int DecPair(int index)
    {
        index--;
        if (index < 0) index = dinamicPairCount - 1;
        return index;
    }

    private int IncPair(int index)
    {
        index++;
        if (index >= dinamicPairCount) index = 0;
        return index;
    }

    private void OnDestroy()
    {
        // The cache is static, so this empties it for every PairManager.
        _works?.Clear();
    }
}
