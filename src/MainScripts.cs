/*
 * Bridges the Unity AR scene and the Android host activity. String-taking entry methods such as
 * receiveLALUnity, sendCameraStatusUnity and publishMarkerUnity parse their input, update the
 * shared gpsPos and drive MakerManager. The Unity* methods call back into the current activity by
 * method name. PlayerPrefs keys IsRecord, Current and IsFristStart carry state between launches
 * and between this class and LoadScenes. In simulate mode a built-in test location is fed to
 * receiveLALUnity at Start, and several activity calls are skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GoogleARCoreInternal;
using GoogleARCore.Examples.RawImage;
using System.Collections;

/// <summary>
/// Filled by JsonUtility, so field names must match the JSON keys; every value, coordinates
/// included, is kept as a string.
/// </summary>
[Serializable]
public class GpsPos
{
    public string latitude;
    public string longitude;
    public string token;
    public string tag;
    public string userId;
}

public class MainScriptsObj : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the other classes reach this bridge through it.
    /// </summary>
    public static MainScriptsObj Inst = null;
    public static string Text = "";
    /// <summary>
    /// Prefix for every DebugMassage log line and return value.
    /// </summary>
    public static string Head = "pelratec_unity";
    /// <summary>
    /// GPS切换
    /// </summary>
    public static GpsPos gpsPos;
    /// <summary>
    /// 刷新
    /// </summary>
    private bool IsRefresh;
    /// <summary>
    /// 判断切换前后置摄像头
    /// </summary>
    private int isReversal = 1;
    /// <summary>
    /// 测试
    /// </summary>
    private string json_test = "";

    private void Awake()
    {
        Inst = this;
        // Test values for simulate mode; json_test is their JSON form, which Start passes to
        // receiveLALUnity.
        gpsPos = new GpsPos { 
            latitude = "22.723636",
            longitude = "114.216719",
            tag = "0",
            token = "YOUR_TEST_TOKEN"
        };
        json_test = JsonUtility.ToJson(gpsPos);
    }

    /// <summary>
    /// 加载场景
    /// </summary>
    void Start()
    {

        if (ConstantValue.simulate)
        {

            // The marker request is made with the test token before UnityStart clears
            // gpsPos.token.
            receiveLALUnity(json_test);

            Debug.Log("##################:" + json_test);
        }

        UnityStart();
    }

    private void Update()
    {
        // Reapplied every frame, so any other focus mode set elsewhere is overwritten on the next
        // Update.
        FocusMode();
    }

    public IEnumerator DelayStartMarker()
    {
        yield return new WaitForSeconds(1f);
        // Reads gpsPos.token when the one-second wait ends, not when the coroutine was started.
        MakerManager.Inst.GetMarkerGuideList(gpsPos.token);
    }

    public struct GifInfo
    {
        public byte[] data;
        public int index;
    }
    /// <summary>
    /// 获取AndroidJavaObject对象
    /// 保证在Android平台运行
    /// </summary>
    AndroidJavaObject GetAJO()
    {
        // Each call builds a new Java bridge to the current activity; methods are invoked by name,
        // so the names must match the activity's.
        AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity");
        return ajo;
    }

    /// <summary>
    /// 隐藏rawimage
    /// </summary>
    public void UnitySplashHide()
    {
        // In simulate mode the activity is not called, only the log line is written.
        if (!ConstantValue.simulate)
        {
            GetAJO().Call("UnitySplashHide");
        }
        DebugMassage("UnitySplashHide");

    }

    /// <summary>
    /// 启动UnityAR
    /// </summary>
    public void UnityStart()
    {
        if (!ConstantValue.simulate)
        {
            GetAJO().Call("UnityStart");
        }
        // Later requests that read gpsPos.token send an empty string until receiveLALUnity
        // replaces gpsPos.
        gpsPos.token = "";
        DebugMassage("UnityStart");
    }


    /// <summary>
    /// 预览标记内容弹框
    /// </summary>
    public void UnityPreviewMarkerDetailDialogs(string marker)
    {
        DebugMassage("UnityPreviewMarkerDetailDialogs");
        GetAJO().Call("UnityPreviewMarkerDetailDialogs", marker);
    }

    /// <summary>
    /// 预览相册
    /// </summary>
    public void UnityPreviewPhotoAlbum()
    {
        DebugMassage("进入相册");
        GetAJO().Call("UnityPreviewPhotoAlbum");
        DebugMassage("UnityPreviewPhotoAlbum");
        DebugMassage(Text);
    }

    /// <summary>
    /// 设置相机对焦
    /// </summary>
    public void FocusMode()
    {
        ARCoreAndroidLifecycleManager.Instance.SessionComponent.SessionConfig.CameraFocusMode = GoogleARCore.CameraFocusMode.Auto;
    }

    /// <summary>
    /// 拍摄完成
    /// </summary>
    /// <param name="type">拍摄类型 0:拍照模式 1：录像</param>
    /// <param name="path">路径</param>
    public void UnityShootComplete(string type,string path)
    {
        GetAJO().Call("UnityShootComplete", type, path);
        DebugMassage("UnityShootComplete");
    }
    /// <summary>
    /// 退出界面打开登陆
    /// 点赞
    /// </summary>
    public void UnityLogin()
    {
        GetAJO().Call("UnityLogin");
    }



    /// <summary>
    /// 切换前后摄像头
    /// </summary>
    public void ReversalCamera()
    {
        // isReversal is 1 while the back camera is active and 0 for the front; each call flips the
        // direction, the icon and the flag together.
        if (isReversal == 0)
        {

            ARCoreAndroidLifecycleManager.Instance.SessionComponent.DeviceCameraDirection = GoogleARCore.DeviceCameraDirection.BackFacing;

            Pelratec_View.Instance.Reversal.gameObject.GetComponent<Image>().sprite = Resources.Load("icon_TP_normal", typeof(Sprite)) as Sprite;
            isReversal = 1;
        }
        else if (isReversal == 1)
        {
            ARCoreAndroidLifecycleManager.Instance.SessionComponent.DeviceCameraDirection = GoogleARCore.DeviceCameraDirection.FrontFacing;

            Pelratec_View.Instance.Reversal.gameObject.GetComponent<Image>().sprite = Resources.Load("icon_TP_pressed", typeof(Sprite)) as Sprite;
            isReversal = 0;

        }
        DebugMassage("ReversalCamera");

    }

    /// <summary>
    /// 退出UnityAR
    /// </summary>
    public void UnityRestoreSpaceMode()
    {
        HideUnityUI();
        if (!ConstantValue.simulate)
        {
            GetAJO().Call("UnityRestoreSpaceMode");
        }
        DebugMassage("UnityRestoreSpaceMode");
    }

    /// <summary>
    /// 安装核心服务
    /// </summary>
    public void UnityShowGuideInstall()
    {
        if (!ConstantValue.simulate)
        {
            GetAJO().Call("UnityShowGuideInstall");
        }
    }

    /// <summary>
    /// 判断摄像头，引导用户授权
    /// </summary>
    public void UnityCheckCamera(bool version)
    {
        GetAJO().Call("UnityCheckCamera", version);

    }

    /// <summary>
    /// 平面识别，退出摄像机
    /// </summary>
    public void UnityOnly2DModel(bool IsNotSupported)
    {
        UnitySplashHide();
        DebugMassage("UnitySplashHide");
        GetAJO().Call("UnityOnly2DModel", IsNotSupported);
    }



    /// <summary>
    /// 退出界面
    /// </summary>
    public void restoreSpaceMode()
    {
        // HideUnityUI runs here and again inside UnityRestoreSpaceMode.
        DebugMassage("restoreSpaceMode");
        HideUnityUI();
        UnityRestoreSpaceMode();
    }

    /// <summary>
    /// 切换地址刷新标记
    /// </summary>
    public void refreshMarkersUnity(string tag, string userId)
    {
        // Existing markers are deleted only when MakerManager's flag is set. The new list uses the
        // stored token and coordinates plus the given tag and user.
        System.GC.Collect();
        if (MakerManager.Inst.flag)
        {
            MakerManager.Inst.DeleteMaker();
        }
        MakerManager.Inst.SetMarkerList(gpsPos.token, gpsPos.longitude, gpsPos.latitude, tag, userId);
        DebugMassage("unityRefreshMarkers");
    }

    /// <summary>
    /// 接收经纬度
    /// </summary>
    public void receiveLALUnity(string LAL)
    {
        DebugMassage("receiveLALUnity", "从android接收到经纬度");
        if (ConstantValue.simulate)
        {
            gpsPos = JsonUtility.FromJson<GpsPos>(LAL);
            DebugMassage("receiveLALUnity", "simulate :" + ConstantValue.simulate.ToString());
            // IsRefresh lets only the first location with both coordinates non-empty request
            // markers; later locations just replace gpsPos.
            if (gpsPos.longitude != "" && gpsPos.latitude != "" && !IsRefresh)
            {
                Debug.Log("UnitySplashHide接收到经纬度: 测试数据");
                IsRefresh = true;
                MakerManager.Inst.GetMarkerList(gpsPos.token, gpsPos.longitude, gpsPos.latitude, gpsPos.tag, gpsPos.userId);

                Debug.Log("UnitySplashHide+标记展示");

            }
        }
        else
        {
            DebugMassage(":receiveLALUnity", "simulate :" + ConstantValue.simulate.ToString());
            gpsPos = JsonUtility.FromJson<GpsPos>(LAL);

            Debug.Log(gpsPos);
            Debug.Log("传输数据：" + gpsPos.longitude + gpsPos.latitude + gpsPos.tag + gpsPos.userId);

            Debug.Log(gpsPos + "接收到经纬度");

            // Markers load only when the camera was recorded as opened. The very first such launch
            // hides the splash, sets IsFristStart and loads the marker guide after a delay instead
            // of the marker list.
            if (PlayerPrefs.GetString("IsRecord") == "1")
            {
                DebugMassage("IsRecord", "PlayerPrefs.GetString; " + PlayerPrefs.GetString("IsRecord"));
                Debug.Log("receiveLALUnity" + gpsPos);
                if (PlayerPrefs.GetString("IsFristStart") == "")
                {
                    DebugMassage("UnitySplashHide");
                    UnitySplashHide();
                    IsRefresh = true;
                    PlayerPrefs.SetString("IsFristStart", "Start");
                    StartCoroutine(DelayStartMarker());
                    
                }
                else if (gpsPos.longitude != "" && gpsPos.latitude != "" && !IsRefresh)
                {
                    DebugMassage("UnitySplashHide接收到经纬度：线上数据");
                    UnitySplashHide();
                    IsRefresh = true;
                    MakerManager.Inst.GetMarkerList(gpsPos.token, gpsPos.longitude, gpsPos.latitude, gpsPos.tag, gpsPos.userId);

                    DebugMassage("UnitySplashHide+标记展示");

                }
            }
        }


    }

    /// <summary>
    /// 拍摄界面
    /// </summary>

    public void openShootingModeUnity()
    {

        // Shows the capture controls that HideUnityUI turns off.
        Pelratec_View.Instance.Back.gameObject.SetActive(true);
        Pelratec_View.Instance.Btn_Camera.gameObject.SetActive(true);
        Pelratec_View.Instance.Photo.gameObject.SetActive(true);
        Pelratec_View.Instance.Reversal.gameObject.SetActive(true);
        // Markers stay hidden while shooting; HideUnityUI shows them again.
        MakerManager.ShowHideMaker(false);
        DebugMassage("unityOpenShootingMode");
    }

    /// <summary>
    /// 收藏/取消 收藏
    /// </summary>
    public void closeMarkerDetailDialogsUnity(string marker)
    {
        // A parse or call exception is logged here, so the caller never sees it.
        try
        {
            MarkerProperty markerProperty = JsonUtility.FromJson<MarkerProperty>(marker);
            Text = Head + "unityCloseMarkerDetailDialogs:" + marker;
            DebugMassage(Text);
            MakerManager.Inst.DiggOrCancelMarker(markerProperty, false);
            Text = Head + "DiggOrCancelMarker:" + marker;
            DebugMassage(Text);
        }
        catch (System.Exception err)
        {

            DebugMassage("-------------------------unityCloseMarkerDetailDialogs:" + err.Message);
        }
    }

    /// <summary>
    /// 删除标记
    /// </summary>
    public void deleteMarkerUnity(string marker)
    {
        // Unlike closeMarkerDetailDialogsUnity, a parse error here is not caught.
        MarkerProperty markerProperty = JsonUtility.FromJson<MarkerProperty>(marker);
        MakerManager.Inst.DeleteMaker(markerProperty.id);
        DebugMassage("unityDeleteMarker");
    }

    /// <summary>
    /// 刷新相册
    /// </summary>
    /// <param name="path">相册最新图片路径</param>
    public void GetPhotopath(string path)
    {
        DebugMassage("接收到地址!!!!!!!!!!!!!!!!!!file://" + path);
        FileDownload.Inst.GetTexture("file://"+path, 0, null, (texture) =>
        {
            // At most 800x800 from the bottom-left corner, and no more than the texture has.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, Math.Min(800, texture.width), Math.Min(800, texture.height)), Vector2.zero);
            Pelratec_View.Instance.Photo.gameObject.GetComponent<Image>().sprite = sprite;
        });
    }

    /// <summary>
    /// 发布或修改标记
    /// </summary>
    public void publishMarkerUnity(string marker, string userId)
    {
        MarkerProperty markerProperty = JsonUtility.FromJson<MarkerProperty>(marker);
        MakerManager.Inst.SetCurrentMarker(markerProperty, new Vector3(3, 2, 3), new Vector2(1, 2), 1, userId);

        Debug.Log("发布标记" + markerProperty.id);
        DebugMassage("unityPublishMarker:" + marker);

    }

    /// <summary>
    /// 终止语音
    /// </summary>
    public void stopVoiceUnity()
    {
        MakerManager.Inst.ClickAudio();
    }

    /// <summary>
    /// 判断是否为最新 得到版本号，然后发送给activity判断是否为打开的状态
    /// </summary>
    bool IsNewVersion(string ServerVersion, string version)
    {
        DebugMassage("进入版本号对比");
        // Exact string comparison; any difference, including formatting, counts as not newest.
        return ServerVersion == version;
    }

    /// <summary>
    /// 获取app版本号
    /// </summary>
    public void sendARCoreVersionUnity(string version)
    {
        DebugMassage("sendARCoreVersionUnity:" + version);
        MarkerRequest.Inst.GetVersion((ServerVersion) =>
        {
            DebugMassage("sendARCoreVersionUnity:请求成功");
            // With no IsRecord yet, only the version is remembered. A version different from
            // Current empties IsRecord, so LoadScenes asks for a camera check again. Example:
            // Current "1.2" and version "1.3" set IsRecord to "" and Current to "1.3".
            if (PlayerPrefs.GetString("IsRecord") == "")
            {
                PlayerPrefs.SetString("Current", version);
            }
            else if (PlayerPrefs.GetString("Current") != version)
            {
                PlayerPrefs.SetString("IsRecord", "");
                PlayerPrefs.SetString("Current", version);
            }
            // LoadScenes runs only inside this callback, after the server version has arrived.
            LoadScenes.Instance.GetInvoking(IsNewVersion(ServerVersion, version));


        });
    }

    /// <param name="cameraStatus">相机打开情况 0：打开失败 1：打开成功</param>
    public void sendCameraStatusUnity(string cameraStatus)
    {
        DebugMassage("sendCameraStatusUnity:" + cameraStatus);
        // Any value other than "0", empty included, is recorded as opened.
        if (cameraStatus == "0")
        {
            PlayerPrefs.SetString("IsRecord", "0");
        }
        else
        {
            PlayerPrefs.SetString("IsRecord", "1");
        }
    }

    /// <summary>
    /// 弹出Toast
    /// </summary>
    /// <param name="type">保存分享失败</param>
    public void UnityTips(int type, string text)
    {
        GetAJO().Call("UnityTips", type,text);
    }
    /// <summary>
    /// 打印测试
    /// </summary>
    public static string DebugMassage(string Text)
    {
        // The returned text lacks the separator that the log line has.
        Debug.Log(Head + " ：" + Text);

        return Head + Text;
    }

    /// <summary>
    /// 打印测试
    /// </summary>
    public static string DebugMassage(string className, string Text)
    {
        Debug.Log(Head + className + Text);

        return Head + className + Text;
    }

    /// <summary>
    /// 隐藏ARUI
    /// </summary>
    void HideUnityUI()
    {
        Pelratec_View.Instance.Back.gameObject.SetActive(false);
        Pelratec_View.Instance.Btn_Camera.gameObject.SetActive(false);
        Pelratec_View.Instance.Photo.gameObject.SetActive(false);
        Pelratec_View.Instance.Reversal.gameObject.SetActive(false);
        Pelratec_View.Instance.Photo.gameObject.SetActive(false);
        // Leaving AR always resets to the back camera, its icon and isReversal, so the next toggle
        // switches to the front.
        ARCoreAndroidLifecycleManager.Instance.SessionComponent.DeviceCameraDirection = GoogleARCore.DeviceCameraDirection.BackFacing;
        isReversal = 1;

        Pelratec_View.Instance.Reversal.gameObject.GetComponent<Image>().sprite = Resources.Load("icon_TP_normal", typeof(Sprite)) as Sprite;
        // Leaving the AR UI shows markers again and stops all voice playback.
        MakerManager.ShowHideMaker(true);
        MakerManager.Inst.StopAllVoice();
    }
}

public static class UniGifExpands
{
    /// <summary>
    /// Stops playback and fills TextAssetBytes only when gifTextAsset is null, then reloads the GIF
    /// for MarkerId. IsStop true leaves the animation running; false pauses it.
    /// </summary>
    public static void SetGifInit(this UniGifTexture uniGifTexture, string MarkerId = "", bool IsStop = true, List<byte> gifTextAsset = null)
    {
        uniGifTexture.Stop();
        if (uniGifTexture.gifTextAsset == null)
        {
            uniGifTexture.TextAssetBytes = gifTextAsset;
        }
        uniGifTexture.SetGif(MarkerId, true);
        uniGifTexture.pauseAnimation = !IsStop;
    }
}
