/*
 * Checks ARCore availability in a coroutine and, with the camera record kept in PlayerPrefs, tells
 * the Android side which mode to enter. MainScriptsObj.sendARCoreVersionUnity calls GetInvoking
 * once the server version arrives. The result leads to 2D-only mode, a camera check, the install
 * guide, or no action for a device already recorded as working.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleARCore;


public class LoadScenes : MonoBehaviour
{
    public static LoadScenes Instance;

    private void Awake()
    {
        Instance = this;

    }
    /// <summary>
    /// 调用协程判断版本
    /// </summary>
    /// <param name="version">版本是否为最新的</param>
    public void GetInvoking(bool version)
    {
        MainScriptsObj.DebugMassage("GetInvoking：调用协程");
        StartCoroutine(CheckCompatibility(version));
    }


    private IEnumerator CheckCompatibility(bool version)
    {
        MainScriptsObj.DebugMassage("进入判断！！！！+CheckCompatibility");
        AsyncTask<ApkAvailabilityStatus> checkTask = Session.CheckApkAvailability();

        yield return checkTask.WaitForCompletion();

        switch (checkTask.Result)
        {
            case ApkAvailabilityStatus.SupportedApkTooOld:
            case ApkAvailabilityStatus.SupportedInstalled:
                // IsRecord comes from sendCameraStatusUnity: "0" when the camera failed to open,
                // "1" when it opened. sendARCoreVersionUnity empties it when the app version
                // changes.
                if (PlayerPrefs.GetString("IsRecord") == "0")
                {//支持参考但ARCore版本太低
                    MainScriptsObj.DebugMassage(checkTask.Result + "_1:" + PlayerPrefs.GetString("IsRecord"));
                    MainScriptsObj.Inst.UnityOnly2DModel(true);
                }
                else if (PlayerPrefs.GetString("IsRecord") == "")
                {//脱离摄像机首次打开的设备
                    MainScriptsObj.DebugMassage(checkTask.Result + "_2:" + PlayerPrefs.GetString("IsRecord"));
                    MainScriptsObj.Inst.UnityCheckCamera(version);
                }
                else
                {//正常参考级设备
                    MainScriptsObj.DebugMassage(checkTask.Result + "_3:" + PlayerPrefs.GetString("IsRecord"));
                }
                break;
            case ApkAvailabilityStatus.SupportedNotInstalled:
                {
                    //支持但未安装ARCore
                    //停止播放ARCore相关功能
                    MainScriptsObj.DebugMassage("SupportedNotInstalled");
                    MainScriptsObj.Inst.UnityShowGuideInstall();
                    // Clearing all prefs also removes IsRecord, Current and IsFristStart, so the
                    // next launch runs the first-start paths again.
                    PlayerPrefs.DeleteAll();
                    break;
                }
            default:
                //默认不支持
                MainScriptsObj.DebugMassage("UnsupportedDeviceNotCapable");
                MainScriptsObj.Inst.UnityOnly2DModel(false);
                PlayerPrefs.DeleteAll();
                break;

        }
    }
}
