/*
 * Turns pointer down and up on the shutter button into press events: holding for half a second
 * fires onPress, and releasing fires onRelease. On enable it subscribes to
 * Pelratec_Contorller.ShootEvent and attaches the received handlers to the button. isPress and
 * isPressUp tell those handlers whether the long press fired.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShootClick_Tool : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public static ShootClick_Tool Instance;
    /// <summary>
    /// 按下事件
    /// </summary>
    public UnityEvent onClickDown = new UnityEvent();
    /// <summary>
    /// 长按到0.5秒时开始 事件
    /// </summary>
    public UnityEvent onPress = new UnityEvent();
    /// <summary>
    /// 松开事件
    /// </summary>
    public UnityEvent onRelease = new UnityEvent();
    /// <summary>
    /// 是否压下
    /// </summary>
    public bool isPress;
    /// <summary>
    /// 是否按下
    /// </summary>
    private bool isPointerDown = false;
    /// <summary>
    /// 是否抬起
    /// </summary>
    public bool isPressUp;
    /// <summary>
    /// 游戏时间
    /// </summary>
    private float times;
    /// <summary>
    /// 临时缓存Button button
    /// </summary>
    private Button btn_Lister;

    /// <summary>
    /// 加载组件
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        Pelratec_Contorller.ShootEvent += GetButton;
    }

    private void OnDisable()
    {
        isPointerDown = false;
        Pelratec_Contorller.ShootEvent -= GetButton;
    }

    void GetButton(Button btn, UnityAction click, UnityAction press, UnityAction release)
    {

        btn_Lister = btn;
        // 添加按钮单击侦听事件
        btn_Lister.onClick.AddListener(click);
        // The handlers go on the button's own ShootClick_Tool, which need not be this instance.
        btn_Lister.GetComponent<ShootClick_Tool>().onPress.AddListener(press);
        btn_Lister.GetComponent<ShootClick_Tool>().onRelease.AddListener(release);

    }

    private void OnDestroy()
    {
        // btn_Lister stays null if ShootEvent was never raised.
        if (btn_Lister != null)
        {
            btn_Lister.onClick.RemoveAllListeners();
            btn_Lister.GetComponent<ShootClick_Tool>().onPress.RemoveAllListeners();
        }
    }

    void Update()
    {

        if (isPointerDown)
        {
            times += Time.deltaTime;
            
          
            // Clearing the timer and isPointerDown makes onPress fire at most once per press;
            // isPress false and isPressUp true mark it as long.
            if (times >= 0.5)
            {
                onPress.Invoke();
                times = 0;
                isPointerDown = false;
                isPress = false;
                isPressUp = true;
            }
        }

    }

    /// <summary>
    /// 触摸按钮
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        isPointerDown = true;
        times = 0;
        // Example: down at 0 s, up at 0.3 s: isPress stays true and isPressUp false, so only the
        // tap handler acts.
        onClickDown.Invoke();
        isPress = true;
        isPressUp = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;
        onRelease.Invoke();
    }


}
