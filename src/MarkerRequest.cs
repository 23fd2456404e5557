/*
 * Sends the app's marker-related web requests through one persistent MarkerRequest object and
 * hands the parsed results to caller callbacks. Each public Get method starts a coroutine on that
 * object. The coroutine builds a UnityWebRequest, adds an Authorization header, waits for the
 * response and parses its JSON with JsonUtility. A response code of 0 counts as success: the list
 * requests pass a new List<MarkerProperty>, the version request passes a version string, and the
 * dig requests pass true. Md5Sum is a separate static helper that returns hex MD5 digests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 标签数据请求
/// </summary>
public class MarkerRequest : MonoBehaviour
{
    public static MarkerRequest Single;
    /// <summary>
    /// Creates the object on first access when Single is null. DontDestroyOnLoad keeps that object,
    /// and any coroutines started on it, alive across scene loads.
    /// </summary>
    public static MarkerRequest Inst
    {
        get
        {
            if (Single == null)
            {
                GameObject _single = new GameObject("MarkerRequest");
                DontDestroyOnLoad(_single);
                Single = _single.AddComponent<MarkerRequest>();
            }
            return Single;
        }
    }

    /// <summary>
    ///获取默认列表
    /// </summary>
    /// <param name="token"></param>
    /// <param name="marker"></param>
    public void GetMarkerGuideList(string token, Action<List<MarkerProperty>> marker)
    {
        // The request runs on this component, so it stops if this object is destroyed. Calling the
        // IEnumerator directly, without StartCoroutine, sends nothing.
        StartCoroutine(MarkerGuideListGet(token, marker));
    }

    /// <summary>
    /// 请求指引标记列表
    /// </summary>
    /// <param name="token"></param>
    /// <param name="marker"></param>
    /// <returns></returns>
    public IEnumerator MarkerGuideListGet(string token, Action<List<MarkerProperty>> marker)
    {
        // The endpoint comes from a shared constant table; the caller's token is sent as a Bearer
        // header.
        string url = ConstantValue.MarkerUI.Item4;
        UnityWebRequest request = UnityWebRequest.Get(url);
        Debug.Log("链接：" + ConstantValue.MarkerUI.Item4);
        request.SetRequestHeader("Authorization", "Bearer " + token);
        // Suspends the coroutine until the response or an error arrives.
        yield return request.SendWebRequest();

        // Any error skips parsing, so the callback is never invoked and the caller gets no notice
        // beyond the log.
        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.Log(request.error);
        }
        else if (request.isDone)
        {
            string json = request.downloadHandler.text;
            Debug.Log("默认展示数据：" + json);
            MarkerData markerData = JsonUtility.FromJson<MarkerData>(json);
            if (markerData.code == 0)
            {
                // Code 0 means success; the data array is copied into a new list before it is
                // handed over.
                List<MarkerProperty> markerlist = new List<MarkerProperty>(markerData.data);
                marker?.Invoke(markerlist);
            }
            else
            {
                Debug.Log(markerData.msg);
            }
        }
    }

    /// <summary>
    /// 获取请求能否使用AR 版本号
    /// </summary>
    public void GetVersion(Action<string> version)
    {
        MainScriptsObj.DebugMassage("GetVersion");
        StartCoroutine(ARcoreGetVersion(version));
    }
    /// <summary>
    /// 请求能否使用AR 版本号
    /// </summary>
    /// <returns></returns>
    public IEnumerator ARcoreGetVersion(Action<string> version)
    {
        MainScriptsObj.DebugMassage("ARcoreGetVersion");
        string url = ConstantValue.MarkerUI.Item5;
        UnityWebRequest request = UnityWebRequest.Get(url);
        request.SetRequestHeader("Authorization", "Bearer");
        yield return request.SendWebRequest();

        // Network and HTTP failures also show a tip to the user; whether the response is parsed
        // below depends only on whether error is empty.
        if (request.isHttpError || request.isNetworkError)
        {
            MainScriptsObj.DebugMassage("Network1:" + request.error);
            MainScriptsObj.Inst.UnityTips(1, "网络连接不顺啊...");
        }


        if (!string.IsNullOrEmpty(request.error))
        {
            MainScriptsObj.DebugMassage("Network2:" + request.error);
        }
        else if (request.isDone)
        {
            string json = request.downloadHandler.text;
            MainScriptsObj.DebugMassage("默认数据" + json);
            // JsonUtility fills Version's fields by name, and the callback receives data.version.
            Version _version= JsonUtility.FromJson<Version>(json);
            if (_version.code == 0)
            {
                version?.Invoke(_version.data.version);
                MainScriptsObj.DebugMassage("版本号001："+ _version.data.version);
            }
            else
            {
                MainScriptsObj.DebugMassage(_version.msg);
            }
        }
    }

    /// <summary>
    /// 获取标记列表
    /// </summary>
    /// <param name="token"></param>
    /// <param name="longitude"></param>
    /// <param name="latitude"></param>
    /// <param name="marker"></param>
    public void GetMarkerList(string token, string longitude, string latitude, string tag, string userId, Action<List<MarkerProperty>> marker)
    {
        Debug.Log("！！！！！！！从后台拿数据");
        // Missing coordinates or a null callback return without sending a request or calling back;
        // the token is not checked here.
        if (string.IsNullOrEmpty(longitude) || string.IsNullOrEmpty(latitude) || marker == null) return;
        Debug.Log("~~~~~~~~~" + longitude + " : " + latitude);
        StartCoroutine(MarkerListGet(token, longitude, latitude, tag, userId, marker));
    }
    /// <summary>
    /// 请求标记列表
    /// </summary>
    /// <param name="token"></param>
    /// <param name="longitude"></param>
    /// <param name="latitude"></param>
    /// <param name="marker"></param>
    /// <returns></returns>
    public IEnumerator MarkerListGet(string token, string longitude, string latitude, string tag, string userId, Action<List<MarkerProperty>> marker)
    {
        Debug.Log(" ！！！！！！！获取经纬度后生成标记列表" + longitude + " : " + latitude);
        // Longitude and latitude are appended to the query string exactly as given; the tag is
        // escaped.
        string url= ConstantValue.MarkerUI.Item1 + "?longitude=" + longitude + "&latitude=" + latitude + "&tag=" + Uri.EscapeDataString(tag ?? "");

        MainScriptsObj.DebugMassage("MarkerListGet","tag:" + tag);
        UnityWebRequest request = UnityWebRequest.Get(url);
        request.SetRequestHeader("Authorization", "Bearer " + token);
        yield return request.SendWebRequest();

        
        if (!string.IsNullOrEmpty(request.error))
        {
            MainScriptsObj.DebugMassage(request.error);

        }
        else if (request.isDone)
        {
            string json = request.downloadHandler.text;
            Debug.Log(json);
            // Logs long responses in pieces of up to 5000 characters. j counts iterations so that
            // a new piece starts every 5000 steps, and the tail is logged once no more than 5000
            // characters remain from i.
            int j = 0;
            for (int i = 0; i < json.Length; i++)
            {
                j++;
                // For example, with 12000 characters, pieces start at i = 0 and i = 4999; then at
                // i = 7000 the remaining 5000 characters are logged and the loop ends. Responses
                // shorter than 5000 characters log nothing here, because the full text is already
                // logged above.
                int num = 5000;
                if (num > json.Length)
                    break;
                if (json.Length - i > num)
                {
                    if (i == 0)
                    {
                        MainScriptsObj.DebugMassage("当前位置标签列表：" + json.Substring(i, num));
                    }
                    else if (j == num)
                    {
                        MainScriptsObj.DebugMassage("当前位置标签列表：" + json.Substring(i, num));
                        j = 0;
                    }
                }
                else
                {
                    MainScriptsObj.DebugMassage("当前位置标签列表：" + json.Substring(i, json.Length - i));
                    break;
                }
            }
            // Parsed and handed over the same way as the default list.
            MarkerData markerData = JsonUtility.FromJson<MarkerData>(json);
            if (markerData.code == 0)
            {
                List<MarkerProperty> markerlist = new List<MarkerProperty>(markerData.data);
                marker?.Invoke(markerlist);
            }
            else
            {
                Debug.Log(markerData.msg);
            }
        }
    }



    /// <summary>
    /// 挖掘某标记
    /// </summary>
    /// <param name="token"></param>
    /// <param name="act"></param>
    public void GetDiggMarker(string token, string markerId, Action<bool> act)
    {
        // An empty token, an empty marker id or a null callback returns at once, and act is never
        // called.
        if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(markerId) || act == null) return;
        StartCoroutine(DiggMarkerPost(token, markerId, act));
    }
    /// <summary>
    /// 挖掘某标记
    /// </summary>
    /// <param name="token"></param>
    /// <param name="act"></param>
    /// <returns></returns>
    public IEnumerator DiggMarkerPost(string token, string markerId, Action<bool> act)
    {
        Debug.Log("markerId:" + markerId);
        WWWForm form = new WWWForm();
        // The marker id is sent as a form field; UnityWebRequest.Post with a WWWForm sends it
        // form-encoded.
        form.AddField("markerId", markerId);
        string url= ConstantValue.MarkerUI.Item2;
        UnityWebRequest request = UnityWebRequest.Post(url,form);
        request.SetRequestHeader("Authorization", "Bearer " + token);
        yield return request.SendWebRequest();

        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.Log(request.error);
        }
        else if (request.isDone)
        {
            string json = request.downloadHandler.text;
            Debug.Log(json);
            DiggData diggData = JsonUtility.FromJson<DiggData>(json);
            // act receives true only for code 0. A non-zero code gives false, while a transport
            // error never calls act.
            if (diggData.code == 0)
            {
                act?.Invoke(true);
            }
            else
            {
                act?.Invoke(false);
                Debug.Log(diggData.msg);
            }
        }
    }



    /// <summary>
    /// 取消挖掘某标记
    /// </summary>
    /// <param name="token"></param>
    /// <param name="act"></param>
    public void GetCancelDiggMarker(string token, string markerId, Action<bool> act)
    {
        // Uses the same guards as GetDiggMarker.
        if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(markerId) || act == null) return;
        StartCoroutine(CancelDiggMarkerPost(token, markerId, act));
    }
    /// <summary>
    /// 取消挖掘某标记
    /// </summary>
    /// <param name="token"></param>
    /// <param name="act"></param>
    /// <returns></returns>
    public IEnumerator CancelDiggMarkerPost(string token, string markerId, Action<bool> act)
    {

        WWWForm form = new WWWForm();
        form.headers["Content-Type"] = "application/json";
        form.AddField("markerId", markerId);


        // Sent and parsed like DiggMarkerPost, and act follows the same true/false rules.
        string url= ConstantValue.MarkerUI.Item3;
        UnityWebRequest request = UnityWebRequest.Post(url, form);
        request.SetRequestHeader("Authorization", "Bearer " + token);
        yield return request.SendWebRequest();

        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.Log(request.error);
        }
        else if (request.isDone)
        {
            string json = request.downloadHandler.text;
            Debug.Log(json);
            DiggData diggData = JsonUtility.FromJson<DiggData>(json);
            if (diggData.code == 0)
            {
                act?.Invoke(true);
            }
            else
            {
                act?.Invoke(false);
                Debug.Log(diggData.msg);
            }
        }
    }


    /// <summary>
    /// md5加密
    /// </summary>
    /// <param name="strToEncrypt"></param>
    /// <returns></returns>
    public static string Md5Sum(string strToEncrypt)
    {
        // Hashes the UTF-8 bytes, so the same text always gives the same digest.
        byte[] bytes = Encoding.UTF8.GetBytes(strToEncrypt);

        MD5 md5 = MD5.Create();

        byte[] temp = md5.ComputeHash(bytes);

        string newStr = "";
        for (int i = 0; i < temp.Length; i++)
        {
            // Each of the 16 hash bytes becomes two lowercase hex digits; for example, byte 0x0A
            // converts to "a" and is padded to "0a".
            newStr = newStr + Convert.ToString(temp[i], 16).PadLeft(2, '0');
        }
        // The loop already yields 32 characters, so this padding leaves the result unchanged.
        return newStr.PadLeft(32, '0');
    }

}
