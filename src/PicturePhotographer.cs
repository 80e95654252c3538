/*
 * Renders one camera into an enlarged square render texture and copies a 1024-pixel square from
 * inside it into a new Texture2D that the caller owns. The photo camera is switched on only while
 * a photo is taken, and whichever camera rendered has its target texture cleared afterwards.
 */
using UnityEngine;

public class PicturePhotographer : MonoBehaviour
{
    [SerializeField]
    private Camera m_photoCamera;

    [SerializeField]
    private Camera m_mainCamera;

    private const int PHOTO_SIZE = 1024;
    private const float SIZE_KOEF = 0.737f;

    private const float ZONE_COEF = 0.13333334f;

    public Camera PhotoCamera => m_photoCamera;

    public Texture2D TakeAPhoto(bool isUseMainCamera = false)
    {
        // With PHOTO_SIZE 1024 and SIZE_KOEF 0.737 this gives 1389, and the crop offset below is
        // 1389 × 0.13333334 ≈ 185.2, so the 1024-pixel read ends near 1209, inside the texture.
        var size = GetSize(PHOTO_SIZE, PHOTO_SIZE);
        var cropOffset = new float[] { size[0] * ZONE_COEF, size[1] * ZONE_COEF };
        
        var texture = new RenderTexture(size[0], size[0], 24);
        texture.antiAliasing = 8;
        
        using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            // On Android API level 28 or higher the texture is replaced by one without the
            // antialiasing setting.
            if (version.GetStatic<int>("SDK_INT") >= 28)
            {
                Destroy(texture);
                texture = new RenderTexture(size[0], size[0], 24);
            }
        }

        if (!isUseMainCamera)
        {
            m_photoCamera.enabled = true;
            m_photoCamera.targetTexture = texture;
            m_photoCamera.Render();
        }
        else
        {
            m_mainCamera.targetTexture = texture;
            m_mainCamera.Render();
        }

        // ReadPixels copies from the active render texture, so this must be set before the read.
        RenderTexture.active = texture;
        var pricture = new Texture2D(PHOTO_SIZE, PHOTO_SIZE, TextureFormat.RGB24, false);
        pricture.ReadPixels(new Rect(cropOffset[0], cropOffset[1], PHOTO_SIZE, PHOTO_SIZE), 0, 0);

        if (!isUseMainCamera)
        {
            m_photoCamera.enabled = false;
            m_photoCamera.targetTexture = null;
        }
        else
        {
            m_mainCamera.targetTexture = null;
        }

        RenderTexture.active = null;
        Destroy(texture);
        return pricture;
    }
    
    private static int[] GetSize(int width, int height)
    {
        return new[] { (int)(width/SIZE_KOEF), (int)(height/SIZE_KOEF) };
    }

    private void Awake()
    {
        m_photoCamera.enabled = false;
    }
}
