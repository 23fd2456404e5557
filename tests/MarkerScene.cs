/*
 * Shared setup for the marker tests: it builds the location message the scene receives, starts a
 * later (non-first) run, and reads text and textures off objects found by path.
 */
using UnityEngine;

/// <summary>Starts with the marker server's markers for the test location.</summary>
public abstract class MarkerScene : SceneTest
{
    protected const string Me = "2ffe5b3172a34571b5aa17d60e9bfba7";

    /// <summary>
    /// Builds the receiveLALUnity JSON. Only tag, latitude and token vary, while longitude and user
    /// id stay fixed.
    /// </summary>
    protected static string Location(string tag = "0", string latitude = "22.7236", string token = "YOUR_TEST_TOKEN")
    {
        return "{\"latitude\":\"" + latitude + "\",\"longitude\":\"114.2167\",\"token\":\"" + token + "\",\"tag\":\"" + tag + "\",\"userId\":\"" + Me + "\"}";
    }

    protected static Dictionary<string, MakerManager.MakerInfo> Makers => MakerManager.Makers;

    /// <summary>A start after the first, with the camera recorded as working.</summary>
    protected static void LaterStart(string tag = "0", string latitude = "22.7236", string server = null, string token = "YOUR_TEST_TOKEN")
    {
        // Passes IsFristStart = Start up front, the pref that a first start leaves behind, so no
        // guide markers are made.
        Start(null, false, server, "IsRecord", "1", "IsFristStart", "Start");
        Run("send MainScriptsObj receiveLALUnity " + Location(tag, latitude, token));
    }

    protected static void LaterStartWithAllMarkers(string token = "YOUR_TEST_TOKEN")
    {
        LaterStart(token: token);
        // Six entries: five normal markers plus board-1.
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
