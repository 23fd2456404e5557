using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 拍摄界面
/// </summary>
public class Pelratec_View : MonoBehaviour
{
    public static Pelratec_View Instance;
    public Button Back;
    public Button Btn_Camera;
    public Button Photo;
    public Button Reversal;
    /// <summary>
    /// 录像进度条
    /// </summary>
    public GameObject Loading;
    /// <summary>
    /// 闪光灯
    /// </summary>
    public Image image_;

    private void Awake()
    {
        Instance = this;
    }
}
