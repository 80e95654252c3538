using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The finished picture's preview and the congratz text. It closes through its WindowInfo.
/// </summary>
public class GameOverWindow : MonoBehaviour
{
    [SerializeField] private RawImage m_preview;
    [SerializeField] private Text m_congratzText;

    private WorkData m_work;

    /// <summary>
    /// animate marks a picture just finished, so the library opens on its first page.
    /// </summary>
    public async void Init(WorkData work, bool animate = false)
    {
        m_work = work;
        if (animate)
        {
            PageTabToggle.GameOver = true;
        }
        m_congratzText.text = LocalizationManager.Instance.GetCongratzString();
        work.ImageInfo.SetRawImageUV(m_preview);
        var texture = await work.LoadTextureAsync();
        if (this)
        {
            m_preview.texture = texture;
        }
    }

    private void OnDestroy()
    {
        m_work?.UnloadTexture();
    }
}
