/*
 * Tracks one picture's click history and completion, and loads its preview and image prefab on
 * demand through ImageInfo, which must be set before any load, save or preload. LoadTextureAsync
 * and UnloadTexture share a reference count around the preview. TryLoad builds the prefab from a
 * bundle. Loading flags make concurrent callers wait for a load already running, and a static
 * counter limits preloads across all instances.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

[Serializable]
public class WorkData
{
    [SerializeField] private int m_totalCount;

    [NonSerialized] public ImageInfo ImageInfo;
    [NonSerialized] private Texture2D m_previewTex;

    [NonSerialized] public bool AnimatedAlready;
    [NonSerialized] private AssetBundle m_assetBundleMain;
    [NonSerialized] private AssetImage m_assetImagePrefab;
    [NonSerialized] private AssetImage m_assetImageInstance;

    [NonSerialized] private bool m_isScreenshotBytes;
    [NonSerialized] private byte[] m_previewBytes;

    /// <summary>
    /// A null or empty fileName gets a fresh GUID string as ProgressPath, and a null history
    /// becomes an empty dictionary.
    /// </summary>
    public WorkData(string id, bool ended = false, string fileName = null,
        Dictionary<int, float[]> history = null)
    {
        ImageID = id;
        Completed = ended;
        if (string.IsNullOrEmpty(fileName))
            ProgressPath = Guid.NewGuid().ToString();
        else
            ProgressPath = fileName;

        if (history == null)
            History = new Dictionary<int, float[]>();
        else
            History = history;
    }

    public AssetImage AssetImageInstance
    {
        get => m_assetImageInstance;
        set => m_assetImageInstance = value;
    }

    public AssetImage AssetImagePrefab => m_assetImagePrefab;

    /// <summary>
    /// Each WorkData counts the loads of its own preview, since each one holds its own texture.
    /// </summary>
    [NonSerialized] private int m_refCount;

    public string ImageID { get; private set; }

    public Dictionary<int, float[]> History { get; set; }

    public string ProgressPath { get; private set; }

    public bool Completed { get; private set; }

    public int TotalCount
    {
        get => m_totalCount;
        set => m_totalCount = value;
    }

    public override string ToString()
    {
        return "Work data: " + ProgressPath + " (ID: " + ImageID + ")";
    }

    /// <summary>
    /// Keeps only the first click for each image index and ignores later ones, storing the position
    /// as an x, y, z array.
    /// </summary>
    public void AddStep(int imageIndex, Vector3 clickPos)
    {
        if (!History.ContainsKey(imageIndex))
            History.Add(imageIndex, new[] { clickPos.x, clickPos.y, clickPos.z });
    }

    public void SetCompleted()
    {
        Completed = true;
    }

    public void ClearHistory()
    {
        Completed = false;
        History.Clear();
    }

    /// <summary>
    /// Every call raises the count, even one that ends with null, so each needs a matching
    /// UnloadTexture.
    /// </summary>
    public async Task<Texture2D> LoadTextureAsync()
    {
        m_refCount += 1;
        while (m_loadingTextureAsync)
            await new WaitUntil(() => !m_loadingTextureAsync);
        // Unity's == treats a destroyed texture as null, so a preview freed by UnloadTexture or
        // SetNewPreview is rebuilt here.
        if (m_previewTex == null)
        {
            m_loadingTextureAsync = true;
            await TryLoadPreview();
            m_loadingTextureAsync = false;
        }

        return m_previewTex;
    }

    /// <summary>
    /// Destroys the passed texture and the current preview whatever the save result, and drops the
    /// cached bytes so the next load fetches them anew.
    /// </summary>
    public async Task<bool> SetNewPreview(Texture2D tex)
    {
        var success = await ImageInfo.SaveNewPreview(tex);

        UnityEngine.Object.DestroyImmediate(tex);
        UnityEngine.Object.DestroyImmediate(m_previewTex);

        m_previewBytes = null;

        return success;
    }

    public void UnloadTexture()
    {
        // Extra unloads are clamped at zero. The preview is freed only when the count reaches zero.
        m_refCount -= 1;
        if (m_refCount < 0)
            m_refCount = 0;
        if (m_refCount == 0)
            UnloadPreview();
    }

    /// <summary>
    /// Waits out any load or preload, then builds the prefab once; later calls return the cached
    /// prefab, or null if the bundle or component was missing.
    /// </summary>
    public async Task<AssetImage> TryLoad()
    {
        while (m_isAssetLoading)
            await new WaitUntil(() => !m_isAssetLoading);
        {
            if (m_assetImagePrefab == null)
            {
                m_isAssetLoading = true;
                await TryLoadAssetImage();
                m_isAssetLoading = false;
            }
        }
        return m_assetImagePrefab;
    }

    private bool m_loadingTextureAsync = false;
    private bool m_isAssetLoading = false;

    /// <summary>
    /// Returns at once while a load or preload of this instance runs; otherwise waits until fewer
    /// than ten preloads are running across all instances.
    /// </summary>
    public async Task TryPreload()
    {
        if(!m_isAssetLoading)
        {
            await new WaitUntil(() => m_preloadCount < MAX_PRELOADING_COUNT);

            m_isAssetLoading = true;
            m_preloadCount++;
            await ImageInfo.PreloadAssetBundle();
            await ImageInfo.PreloadNumbersModel();
            m_preloadCount--;
            m_isAssetLoading = false;
        }
    }

    /// <summary>
    /// Clearing both fields makes the next TryLoad build the prefab again.
    /// </summary>
    public void UnloadAssetImage()
    {
        if (m_assetImageInstance) UnityEngine.Object.Destroy(m_assetImageInstance.gameObject);
        if (m_assetImagePrefab) UnityEngine.Object.Destroy(m_assetImagePrefab.gameObject);
        m_assetImageInstance = m_assetImagePrefab = null;
    }

    private const int MAX_PRELOADING_COUNT = 10;
    private static int m_preloadCount = 0;

    /// <summary>
    /// Bytes come from the cache, then the screenshot, then the downloaded preview, and last a
    /// preload is started. Screenshot bytes are read as raw RGB24 and others as ETC2 RGB, both 1024
    /// by 1024.
    /// </summary>
    private async Task<Texture2D> TryLoadPreview()
    {
        if (m_previewTex != null) return m_previewTex;

        if (m_previewBytes == null || m_previewBytes.Length == 0)
            if (!await TryLoadScreenshot())
                if (!await TryLoadDownloadedPreview())
                    await TryPreload();

        if (m_previewBytes == null || m_previewBytes.Length == 0) return null;

        m_previewTex = 
            m_isScreenshotBytes 
            ? new Texture2D(1024, 1024, TextureFormat.RGB24, false) 
            : new Texture2D(1024, 1024, TextureFormat.ETC2_RGB, false);

        try
        {
            // LoadRawTextureData throws when the byte count doesn't fit the size and format.
            m_previewTex.LoadRawTextureData(m_previewBytes);
        }
        catch (Exception e)
        {
            // Bytes that don't fit give no preview, and the next load reads them again.
            DDebug.LogError(e);
            UnityEngine.Object.Destroy(m_previewTex);
            m_previewBytes = null;
            return m_previewTex = null;
        }

        m_previewTex.wrapMode = TextureWrapMode.Clamp;
        m_previewTex.Apply();
        return m_previewTex;
    }

    private async Task<bool> TryLoadDownloadedPreview()
    {
        m_previewBytes = await ImageInfo.GetPreviewBytes();
        if (m_previewBytes != null && m_previewBytes.Length > 0)
        {
            m_isScreenshotBytes = false;
            return true;
        }

        return false;
    }

    private async Task<bool> TryLoadScreenshot()
    {
        m_previewBytes = await ImageInfo.GetScreenshotBytes();
        if (m_previewBytes != null && m_previewBytes.Length > 0)
        {
            m_isScreenshotBytes = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The cached bytes stay, so a later load rebuilds the preview without fetching them.
    /// </summary>
    private void UnloadPreview()
    {
        if (m_previewTex == null) return;

        UnityEngine.Object.Destroy(m_previewTex);
    }

    /// <summary>
    /// Loads only the first asset in the bundle, as a GameObject that must carry an AssetImage,
    /// then attaches the numbers model.
    /// </summary>
    private async Task TryLoadAssetImage()
    {
        m_assetBundleMain = await ImageInfo.GetAssetBundle();
        if (m_assetBundleMain == null) return;

        try
        {
            var loadAssetRequest = m_assetBundleMain.LoadAssetAsync<GameObject>(m_assetBundleMain.GetAllAssetNames()[0]);
            await loadAssetRequest;
            var prefabObj = loadAssetRequest.asset as GameObject;

            m_assetImagePrefab = prefabObj.GetComponent<AssetImage>();

            if (m_assetImagePrefab != null)
            {
                m_assetImagePrefab.NumberModelPtr = await ImageInfo.GetNumbersModel();
            }
        }
        catch (Exception e)
        {
            // A bundle without a usable prefab gives no prefab, as a missing bundle does.
            DDebug.LogError(e);
            m_assetImagePrefab = null;
        }
        finally
        {
            // Unload(false) frees the bundle but keeps the loaded prefab alive.
            m_assetBundleMain.Unload(false);
        }
    }
}
