using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 拍摄事件：按钮与点击、长按、抬起的回调
/// </summary>
public delegate void ShotEventHandler(Button btn, UnityAction click, UnityAction press, UnityAction release);
