using UnityEngine;

/// <summary>Starts with the marker server's markers for the test location.</summary>
public abstract class MarkerScene : SceneTest
{
    protected const string Me = "2ffe5b3172a34571b5aa17d60e9bfba7";

    protected static string Location(string tag = "0", string latitude = "22.7236")
    {
        return "{\"latitude\":\"" + latitude + "\",\"longitude\":\"114.2167\",\"token\":\"YOUR_TEST_TOKEN\",\"tag\":\"" + tag + "\",\"userId\":\"" + Me + "\"}";
    }

    protected static Dictionary<string, MakerManager.MakerInfo> Makers => MakerManager.Makers;

    /// <summary>A start after the first, with the camera recorded as working.</summary>
    protected static void LaterStart(string tag = "0", string latitude = "22.7236", string server = null)
    {
        Start(null, false, server, "IsRecord", "1", "IsFristStart", "Start");
        Run("send MainScriptsObj receiveLALUnity " + Location(tag, latitude));
    }

    protected static void LaterStartWithAllMarkers()
    {
        LaterStart();
        RunUntil(() => Makers.Count == 6);
    }

    protected static string Text(string path)
    {
        return Host.Find(path).GetComponent<VTextInterface>().RenderText;
    }

    protected static Texture TextureOf(string path)
    {
        return Host.Find(path).GetComponent<Renderer>().material.mainTexture;
    }
}
