/*
 * Renders a camera into a temporary RenderTexture and copies the pixels into a new Texture2D,
 * turned a quarter turn when the device is held in landscape. The other methods blend a watermark
 * into a texture and rotate a texture by 90° either way. CaptureCamera gives the camera back its
 * old target and destroys the temporary texture and any replaced copy, so the caller owns only the
 * returned texture.
 */
using UnityEngine;
 
public class CreateTexture2D : MonoBehaviour
{
    /// <summary>
    ///  可截图
    /// </summary>
    /// <param name="camera"></param>
    /// <param name="rect"></param>
    /// <returns></returns>
    public static Texture2D CaptureCamera(Camera camera,Rect rect, Texture2D texture)
    {
        // 创建一个RenderTexture对象
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 3);
        // 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机
        rt.format = RenderTextureFormat.Default;
        rt.filterMode = FilterMode.Trilinear;
     
           
        // The camera's previous target is saved here and given back below.
        RenderTexture prt = camera.targetTexture;
        camera.targetTexture = rt;
        // Render draws one frame into rt right away, outside the normal render loop.
        camera.Render();
     
        // 激活这个rt, 并从中中读取像素。
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height);
        // 图片是此时此刻摄像头看到的内容
        screenShot.ReadPixels(rect, 0, 0);
 
        // Apply copies the read pixels to the GPU; without it the texture would draw with its old
        // content.
        screenShot.Apply();
 
        // 重置相关参数
        Texture2D unrotated = screenShot;
        // LandscapeLeft turns the image left and LandscapeRight turns it right; portrait, face up,
        // face down and unknown keep it as read.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            screenShot = rotateLeft(screenShot);
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            screenShot = rotateRight(screenShot);
        }
        camera.targetTexture = prt;
        GameObject.Destroy(rt);
        if (screenShot != unrotated)
        {
            GameObject.Destroy(unrotated);
        }
        RenderTexture.active = null;
        // 返回截图
        return screenShot;
    }

    /// <summary>
    /// 添加水印
    /// </summary>
    /// <param name="background"></param>
    /// <param name="watermark"></param>
    /// <returns></returns>
    public static Texture2D AddWatermark(Texture2D background,Texture2D watermark)
    {
        //从中心位置开始添加水印
        int startX = (background.width - watermark.width) / 2;
        // The watermark is centred across: a 1080-wide background with a 200-wide mark gives
        // columns 440 to 639. Rows run from the mark's height up to twice that, counted from the
        // bottom.
        int endX = startX + watermark.width;

        int startY = watermark.height;
        int endY = startY + watermark.height;

 
        for (int x = startX; x < endX; x++)
        {
            for (int y = startY; y < endY; y++)
            {
                Color bgColor = background.GetPixel(x, y);
                Color wmColor = watermark.GetPixel(x - startX, y - startY);
 
                // Lerp by the mark's alpha keeps the background where alpha is 0 and takes the
                // mark where it is 1. The background itself is changed and returned.
                Color final_color = Color.Lerp(bgColor, wmColor, wmColor.a);
 
                background.SetPixel(x, y, final_color);
            }
        }
 
        background.Apply();
 
        return background;
    }
 
 
    //向左旋转90°
    public static Texture2D rotateLeft(Texture2D texture)
    {
        // Source pixel (x, y) lands at (height-1-y, x), a counter-clockwise turn: in a 4×2
        // texture, (0, 0) goes to (1, 0) of the 2×4 result. Each pixel costs one GetPixel and one
        // SetPixel.
        Texture2D newTexture = new Texture2D(texture.height, texture.width);  //接收返回结果
 
        int width = texture.width;
        int height = texture.height;
 
        //遍历处理所有像素
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                //获取像素点 然后按照90度赋值到新的位置
                Color color = texture.GetPixel(width - 1 - i, height - 1 - j);
                newTexture.SetPixel(j, width - 1 - i, color);
            }
        }
        //应用
        newTexture.Apply();
        return newTexture;
    }
    //向右旋转90°
    public static Texture2D rotateRight(Texture2D texture)
    {
        // Source pixel (x, y) lands at (y, width-1-x), a clockwise turn: in a 4×2 texture, (0, 0)
        // goes to (0, 3) of the 2×4 result.
        Texture2D newTexture = new Texture2D(texture.height, texture.width);  //接收返回结果
 
        int width = texture.width;
        int height = texture.height;
 
        //遍历处理所有像素
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                //获取像素点 然后按照90度赋值到新的位置
                Color color = texture.GetPixel(i, j);
                newTexture.SetPixel(j, width - 1 - i, color);
            }
        }
        //应用
        newTexture.Apply();
        return newTexture;
    }
}
