using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// 标记随机分配
/// </summary>
public class SetMaker : MonoBehaviour
{
    #region
    public static SetMaker Single;
    /// <summary>
    /// Lazy singleton that is created on first access and kept across scene loads.
    /// </summary>
    public static SetMaker Inst
    {
        get
        {
            if (Single == null)
            {
                GameObject _single = new GameObject("SetMaker");
                DontDestroyOnLoad(_single);
                Single = _single.AddComponent<SetMaker>();
            }
            return Single;
        }
    }

    /// <summary>
    /// 生成对象
    /// </summary>
    public static int Count = 0;
    #endregion

    /// <summary>
    /// 根据摄像机视野是否在里面
    /// </summary>
    /// <param name="worldPos"></param>
    /// <returns></returns>
    protected bool IsInView(Vector3 worldPos)
    {

        // Finds the camera by the object name "MainCamera", not through Camera.main.
        Transform camTransform = GameObject.Find("MainCamera").transform;
        Vector2 viewPos = GameObject.Find("MainCamera").GetComponent<Camera>().WorldToViewportPoint(worldPos);
        Vector3 dir = (worldPos - camTransform.position).normalized;
        // Points behind the camera can still project into the 0..1 viewport, so the dot test is
        // what confines the result to the front.
        float dot = Vector3.Dot(camTransform.forward, dir);//判断物体是否在相机前面

        if (dot > 0 && viewPos.x >= 0 && viewPos.x <= 1 && viewPos.y >= 0 && viewPos.y <= 1)
            return true;
        else
            return false;
    }
    /// <summary>
    /// 设置指定距离随机位置
    /// </summary>
    /// <param name="obj">对象</param>
    /// <param name="center">中心点</param>
    /// <param name="size">大小</param>
    /// <param name="CamDis">距离摄像机位置</param>
    /// <returns></returns>
    public IEnumerator SetPos(GameObject obj, Vector3 center, Vector3 size, Vector2 CamDis, float Dis)
    {
        Bounds bounds = new Bounds(center, size);
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;

        Vector3 RandPos = Vector3.zero;
        // The marker list and the camera position are captured once. Markers added while sampling
        // are not considered, and obj is not excluded.
        IEnumerable<MD5Name> mD5Names = FindObjectsOfType<MD5Name>();
        GameObject _mainCamera = GameObject.Find("MainCamera");
        Vector3 v = _mainCamera.transform.position;

        // WaitUntil takes one random sample per frame and keeps trying with no limit until a
        // sample passes.
        yield return new WaitUntil(() =>
        {

            RandPos = new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z));
            // A sample passes the camera-distance test, then only if every marker is more than Dis
            // away. With CamDis (2,5), the distance to the camera must lie strictly between 2 and 5.
            return Vector3.Distance(RandPos, v) > CamDis.x && Vector3.Distance(RandPos, v) < CamDis.y && mD5Names.Where(a => Vector3.Distance(RandPos, a.transform.position) > Dis).Count() == mD5Names.Count();
        });
        obj.transform.position = RandPos;
        MakerManager.Inst.SetOrDeleteToCamera(obj);
    }

    /// <summary>
    /// 设置指令距离 随机位置
    /// </summary>
    /// <param name="obj">对象</param>
    /// <param name="size">大小</param>
    /// <param name="CamDis">距离摄像机位置 Mode 1 摄像机-标记 方形框最小 Mode2 摄像机-标记 方形框最大</param>
    /// <returns></returns>
    public IEnumerator SetCurrentPos(GameObject obj, Vector3 size, Vector2 CamDis, float Dis)
    {
        // The sampling box is centred on the camera's current position.
        Bounds bounds = new Bounds(GameObject.Find("MainCamera").transform.position, size);
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;

        Vector3 RandPos = Vector3.zero;
        IEnumerable<MD5Name> mD5Names = FindObjectsOfType<MD5Name>();
        // obj is excluded so that its own current position cannot block its new one.
        mD5Names = mD5Names.Where(a => a.transform.gameObject != obj);
        RandPos = new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z));

        // The camera is looked up again each frame, so the distance and view checks follow its
        // movement.
        yield return new WaitUntil(() =>
        {
            RandPos = new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z));
            //如果以标记对象位置为中心在范围Dis内有其他标记对象则重新生成
            return Vector3.Distance(RandPos, GameObject.Find("MainCamera").transform.position) > CamDis.x && Vector3.Distance(RandPos, GameObject.Find("MainCamera").transform.position) < CamDis.y && IsInView(RandPos) && mD5Names.Where(a => Vector3.Distance(RandPos, a.transform.position) > Dis).Count() == mD5Names.Count();
        });

        obj.transform.position = RandPos;
        MakerManager.Inst.SetOrDeleteToCamera(obj);
    }

    /// <summary>
    /// 一对一定位
    /// </summary>
    /// <param name="obj">对象</param>
    /// <param name="distance">距离相机视野距离</param>
    public void SetCurrentPos(GameObject obj, float distance)
    {
        // Places obj along the camera's forward direction, measured from the camera's position.
        obj.transform.position = Camera.main.transform.position + Camera.main.transform.forward * distance;
        Debug.Log(obj.transform.position);
    }

    /// <summary>
    /// 一对一定位
    /// </summary>
    /// <param name="obj">对象</param>
    /// <param name="distance">距离相机视野距离</param>
    public void SetCurrentMarker(GameObject obj, float distance)
    {
        obj.transform.position = Camera.main.transform.position + Camera.main.transform.forward * distance;
        // Turns the marker to face the camera.
        obj.transform.LookAt(Camera.main.transform.position);
        Debug.Log(obj.transform.position);
    }
}
