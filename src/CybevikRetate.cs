/*
 * Turns its object each frame to face the main camera, while open is true and a main camera
 * exists.
 */
using UnityEngine;

/// <summary>
/// 标记朝向摄像机，放置后关闭
/// </summary>
public class CybevikRetate : MonoBehaviour
{
    public bool open = true;

    void Update()
    {
        if (open && Camera.main != null)
        {
            transform.LookAt(Camera.main.transform.position);
        }
    }
}
