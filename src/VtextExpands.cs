/// <summary>
/// 3D文字扩展
/// </summary>
public static class VtextExpands
{
    /// <summary>
    /// With title "Hi" and content "text" this sets "Hi\ntext"; a null or empty title leaves the
    /// content alone.
    /// </summary>
    public static void SetTitleText(this VTextInterface vText, string content, string title)
    {
        vText.RenderText = string.IsNullOrEmpty(title) ? content : title + "\n" + content;
    }

    public static void DiggCount(this VTextInterface vText, string text)
    {
        vText.RenderText = text;
    }

    public static void TimeCount(this VTextInterface vText, string text)
    {
        vText.RenderText = text;
    }
}
