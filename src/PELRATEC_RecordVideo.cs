/*
 * OnStartRecord opens a new file named by the local time to the second. While that stream is open,
 * Update appends one encoded JPEG per frame, so the file is those images back to back.
 * OnStopRecord closes the stream and hands its path to the callback. Awake publishes the component
 * through the static Instance.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 录像：每帧截取主摄像机（屏幕一半大小），写入 Motion-JPEG 文件
/// </summary>
public class PELRATEC_RecordVideo : MonoBehaviour
{
    public static PELRATEC_RecordVideo Instance;

    private FileStream video;
    private string videoFile;

    private void Awake()
    {
        Instance = this;
    }

    public void OnStartRecord()
    {
        Directory.CreateDirectory(ConstantValue.videoPath);
        videoFile = ConstantValue.videoPath + DateTime.Now.ToString("yyyyMMddHHmmss") + ".mjpeg";
        video = File.Create(videoFile);
    }

    private void Update()
    {
        if (video != null)
        {
            byte[] frame = CreateTexture2D.CaptureCamera(Camera.main, new Rect(0, 0, Screen.width / 2, Screen.height / 2), null).EncodeToJPG();
            video.Write(frame, 0, frame.Length);
        }
    }

    /// <summary>
    /// 结束录像；未在录像时不做任何事
    /// </summary>
    public void OnStopRecord(Action<string> action)
    {
        if (video == null)
        {
            return;
        }
        video.Close();
        video = null;
        action?.Invoke(videoFile);
    }
}
