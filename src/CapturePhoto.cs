/*
 * Grabs what the main camera sees at full screen size, shows it on the given UI Image as a sprite
 * and writes it as a JPG named by the current time into the photo folder. The bytes and path of
 * the last capture are kept in fields. SavePhotoToAlbum hands that path on only after a capture,
 * and RePhotoGraphy deletes the file and clears the bytes.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CapturePhoto : MonoBehaviour
{
    public static CapturePhoto instance;

    private byte[] bytes_;
    private string imagePath_;
    private string Text;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 截图整个屏幕
    /// </summary>
    public void CaptureImage(Image image_, Texture2D texture = null)
    {
        if (!Directory.Exists(ConstantValue.photoPath))
        {
            Directory.CreateDirectory(ConstantValue.photoPath);
        }

        StartCoroutine(CaptureScreenshot(image_, texture));
    }

    IEnumerator CaptureScreenshot(Image image_, Texture2D texture)
    {
        // All work before the yield runs inside the StartCoroutine call, so the file already
        // exists once CaptureImage returns.
        Texture2D currentMat =
                CreateTexture2D.CaptureCamera(Camera.main,
                    new Rect(0.0f, 0.0f, Screen.width, Screen.height),texture);
            Sprite sprite = Sprite.Create(currentMat,
                new Rect(0, 0, currentMat.width, currentMat.height),
                new Vector2(0, 0));
            image_.sprite = sprite;
            bytes_ = currentMat.EncodeToJPG();
            // The stamp has 17 digits down to milliseconds, so two captures within one second
            // still get different names.
            imagePath_ = ConstantValue.photoPath + GetCurTime() + ".jpg";
            File.WriteAllBytes(imagePath_, bytes_);
            yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// 预览保存相册
    /// </summary>
    public void SavePhotoToAlbum(System.Action<string> action)
    {
        // bytes_ stays null until a capture has run, and again once the retake deletes it.
        if (bytes_ != null && bytes_.Length != 0 && !action.Equals(""))
        {
            action.Invoke(imagePath_);
            Debug.Log(string.Format("截屏了一张图片: {0}", imagePath_));
        }
    }

    /// <summary>
    /// 重拍删除相应的照片
    /// </summary>
    public void  RePhotoGraphy()
    {
        if (File.Exists(imagePath_))
        {
            File.Delete(imagePath_);
            bytes_ = null;
        }
    }


    private string GetCurTime()
    {
        return DateTime.Now.ToString("yyyyMMddHHmmssfff");
    }
}
