/*
 * Uses a two-finger pinch to move every marker. Spreading the fingers moves each marker toward the
 * MainCamera object; pinching moves it back toward the position stored as a string with the
 * marker. Touch positions from the previous frame are kept to compare finger distances.
 */
using System.Globalization;
using UnityEngine;

public class TouchControl : MonoBehaviour
{
    //两个手指第一次的坐标
    private Touch oldTouch1;
    private Touch oldTouch2;

    // Start is called before the first frame update

    void Start()
    {
     
    }

    void Update()
    {
        if (Input.touchCount < 2)
            return;

        Touch newTouch1 = Input.GetTouch(0);
        Touch newTouch2 = Input.GetTouch(1);
        // When the second finger has just landed, only the baseline is stored, so that frame never
        // moves markers.
        if (newTouch2.phase == TouchPhase.Began)
        {
            oldTouch2 = newTouch2;
            oldTouch1 = newTouch1;
            return;
        }


        //计算老的两点距离和新的两点间距离，变大要放大模型，变小要缩放模型

        float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
        float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);

        //两个距离之差，为正表示放大手势， 为负表示缩小手势
        float offset = (newDistance - oldDistance) / 100f;

        //计算平拉近
        if (MakerManager.Makers.Count >0)
        {
            //放大因子， 一个像素按 0.01倍来算(100可调整)
            if (offset > 0)
            {
                foreach (var item in MakerManager.Makers)
                {
                    // MoveTowards limits each step to Time.deltaTime units, so speed is one unit
                    // per second whatever the pinch size; only the sign of offset matters.
                    item.Value.GameObject.transform.localPosition = Vector3.MoveTowards(item.Value.GameObject.transform.localPosition,
                    GameObject.Find("MainCamera").transform.localPosition, Time.deltaTime);
                }

            }
            else if (offset < 0) //缩小
            {
                foreach (var item in MakerManager.Makers)
                {
                    item.Value.GameObject.transform.localPosition = Vector3.MoveTowards(item.Value.GameObject.transform.localPosition,
                   Parse(item.Value.Vector3), Time.deltaTime);
                }

            }
        }

        //为第二次的双指计算距离
        oldTouch1 = newTouch1;
        oldTouch2 = newTouch2;
    }
    /// <summary>
    /// Expects "(x, y, z)" as written by Vector3.ToString, with '.' decimals whatever the locale.
    /// </summary>
    public static UnityEngine.Vector3 Parse(string pos)
    {
        pos = pos.Replace("(", "").Replace(")", "");
        var ps = pos.Split(',');
        // Fewer than three comma parts throws IndexOutOfRangeException; a malformed number throws
        // FormatException.
        return new UnityEngine.Vector3(float.Parse(ps[0], CultureInfo.InvariantCulture), float.Parse(ps[1], CultureInfo.InvariantCulture), float.Parse(ps[2], CultureInfo.InvariantCulture));
    }
}
