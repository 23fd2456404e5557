/*
 * Downloads images, audio clips, raw file bytes and asset bundles with UnityWebRequest inside
 * coroutines, and hands each result to a callback. The component reached through Inst lives on an
 * object kept across scene loads. The three Get methods drop calls with an empty URL or no
 * callback, then start the matching coroutine. A failed request never reaches the callback;
 * failures are logged, except in the gif download. When a progress callback is given, a second
 * coroutine polls the same request each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
 

    /// <summary>
    /// 从网络加载资源到本地
    /// </summary>
    public class FileDownload : MonoBehaviour
{
    /// <summary>
    /// 单例
    /// </summary>
    public static FileDownload Single;
    /// <summary>
    /// Made on first use: a new GameObject named FileDownload gets the component and is kept across
    /// scene loads. Unity's null check also holds for a destroyed instance, so one destroyed along
    /// the way is replaced on the next access.
    /// </summary>
    public static FileDownload Inst
    {
        get
        {
            if (Single == null)
            {
                GameObject obj = new GameObject("FileDownload");
                DontDestroyOnLoad(obj);
                Single = obj.AddComponent<FileDownload>();
            }    
            return Single;
        }
    }

    /// <summary>
    /// 判断是否为空
    /// </summary>
    /// <param name="url"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private static bool IsNull(string url, object action)
    {
        // Returns true on a null or empty URL or a null callback; GetTexture's callback defaults
        // to null, so calling it with only a URL downloads nothing.
        if (string.IsNullOrEmpty(url) || action==null)
        {
            MainScriptsObj.DebugMassage("不能为空");
            return true;
        }
        return false;
    }

    /// <summary>
    /// 加载图片
    /// </summary>
    /// <param name="url">地址</param>
    /// <param name="progress">下载进度</param>
    /// <param name="action">结果回调</param>
    /// <param name="scaleWidth">缩放图片</param>
    public void GetTexture(string url, int scaleWidth, Action<float> progress = null, Action<Texture2D> action = null)
    {
        if (IsNull(url, action))
            return;
        StartCoroutine(DownLoadTexture(url, progress, action, scaleWidth));
    }

    /// <summary>
    /// 加载图片
    /// </summary>
    private IEnumerator DownLoadTexture(string url, Action<float> progress, Action<Texture2D> action, int scaleWidth)
    {
        UnityWebRequest.Delete(url);
        // A nonzero width appends a query: 150 turns the URL into that URL plus
        // ?imageView2/2/w/150.
        if (scaleWidth != 0)
        {
            //需要加载缩略图
            url += "?imageView2/2/w/" + scaleWidth;
        }
        UnityWebRequest request = new UnityWebRequest(url);
        // Passing true keeps the texture readable on the CPU, so GetPixel and EncodeToJPG work on
        // it.
        DownloadHandlerTexture handlerTexture= new DownloadHandlerTexture(true);
        request.downloadHandler = handlerTexture;
        if (progress != null)
        {
            StartCoroutine(DownLoadProgress(request, progress));
        }
        yield return request.SendWebRequest();
        // error is set for HTTP error statuses as well as network failures, so both skip the
        // callback.
        if (!String.IsNullOrEmpty(request.error))
        {
            MainScriptsObj.DebugMassage("图片下载错误：" + request.error);
            
        }
        else
        {
            Texture2D texture2D = handlerTexture.texture;
            action?.Invoke(texture2D);
        }
    }

    /// <summary>
    /// 加载声音资源
    /// </summary>
    /// <param name="url">资源的地址</param>
    /// <param name="audioType">声音的格式</param>
    /// <param name="progress">下载进度</param>
    /// <param name="action">结果回调</param>
    public void GetVoice(string url, AudioType audioType, Action<float> progress, Action<AudioClip> action)
    {
        if (IsNull(url, action))
            return;
        StartCoroutine(DownLoadAudioClip(url, audioType, progress, action));
    }

    public IEnumerator DownLoadAudioClip(string url, AudioType audioType, Action<float> progress, Action<AudioClip> action)
    {
        UnityWebRequest.Delete(url);
        // GetAudioClip decodes the response body as the given audioType.
        UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(url, audioType);
        if (progress != null)
        {
            StartCoroutine(DownLoadProgress(request, progress));
        }
        yield return request.SendWebRequest();
        if (request.isHttpError || request.isNetworkError)
        {
            MainScriptsObj.DebugMassage(request.error);
            
        }
        else
        {
            AudioClip audioClip = DownloadHandlerAudioClip.GetContent(request);
            action?.Invoke(audioClip);
        }
    }

    /// <summary>
    /// 加载Gif图片
    /// </summary>
    /// <param name="url">地址</param>
    /// <param name="action">结果回调</param>
    public  void GetGif(string url, Action<List<byte>> action)
    {
        if (IsNull(url, action))
            return;
        StartCoroutine(DownloadFile(url, action));
    }
    /// <summary>
    /// 加载Gif图片
    /// </summary>
    private IEnumerator DownloadFile(string url, Action<List<byte>> actionResult)
    {
        UnityWebRequest.Delete(url);
        UnityWebRequest uwr = UnityWebRequest.Get(url);
        yield return uwr.SendWebRequest();
        // isDone is true after any finish, including an error, so the error is checked too; on
        // error the callback is not invoked.
        if (uwr.isDone && String.IsNullOrEmpty(uwr.error))
        {
            // The body is copied into a new List<byte>, the form the gif callback takes.
            var data = uwr.downloadHandler.data;
            List<byte> ydata = new List<byte>();
            ydata.AddRange(data);
            actionResult?.Invoke(ydata);
        }

    }
    /// <summary>
    /// 加载资源包
    /// </summary>
    private IEnumerator DownLoadAssetBundle(string url, Action<float> progress, Action<AssetBundle> action)
    {
        UnityWebRequest.Delete(url);
        UnityWebRequest request = new UnityWebRequest(url);
        // A CRC argument of 0 skips the checksum test, and progress is reported for the whole
        // bundle download.
        DownloadHandlerAssetBundle handlerAssetBundle = new DownloadHandlerAssetBundle(request.url, 0);
        request.downloadHandler = handlerAssetBundle;
        //AB包下载进度跟普通不同
        if (progress != null)
        {
            StartCoroutine(DownLoadProgress(request, progress));
        }
        yield return request.SendWebRequest();
        if (!String.IsNullOrEmpty(request.error))
        {
            MainScriptsObj.DebugMassage("AssetBundle下载错误：" + request.error);
            
        }
        else
        {
            AssetBundle ad = handlerAssetBundle.assetBundle;
            action?.Invoke(ad);
        }
    }

    /// <summary>
    /// 下载进度
    /// </summary>
    private IEnumerator DownLoadProgress(UnityWebRequest request, Action<float> action)
    {
        // Reports after each yielded frame, so the first report comes one frame after the start
        // and the last in the first frame it sees the request done. Once done, it aborts the
        // request and unloads assets no longer referenced.
        while (!request.isDone)
        {
            yield return null;
            action.Invoke(request.downloadProgress);
        }
        request.Abort();
        Resources.UnloadUnusedAssets();
    }

    
}
