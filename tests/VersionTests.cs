/*
 * Tests the start-up route taken after the activity reports the ARCore version. Each case starts
 * with given IsRecord and Current prefs and an ARCore status. The calls sent after the first one,
 * and the prefs left behind, must match the case.
 */
using UnityEngine;

public class VersionTests : SceneTest
{
    static List<string> CheckVersion(string status, string version, string isRecord, string current, string server = null)
    {
        // The prefs are passed as key, value pairs to Start.
        Start(status, false, server, "IsRecord", isRecord, "Current", current);
        Run("send MainScriptsObj sendARCoreVersionUnity " + version);
        // Waits up to 180 frames of 1/60 s for a call after the first.
        for (int frame = 0; frame < 180 && Calls.Count < 2; frame++)
        {
            Host.Wait(1 / 60f);
        }
        // The first call is UnityStart, as StartTests shows, so it is skipped.
        return Calls.Skip(1).ToList();
    }

    /// <summary>
    /// If IsRecord is 1 and Current equals the reported 1.0.0, nothing more is sent. If Current is
    /// an older 0.9.0, a camera check is asked for and IsRecord is cleared.
    /// </summary>
    [Theory]
    [InlineData("SupportedInstalled", "1.0.0", "0", "1.0.0", "UnitySplashHide,UnityOnly2DModel True", "0")]
    [InlineData("SupportedInstalled", "1.0.0", "", "", "UnityCheckCamera True", "")]
    [InlineData("SupportedApkTooOld", "2.0.0", "", "", "UnityCheckCamera False", "")]
    [InlineData("SupportedInstalled", "1.0.0", "1", "1.0.0", "", "1")]
    [InlineData("SupportedInstalled", "1.0.0", "1", "0.9.0", "UnityCheckCamera True", "")]
    [InlineData("SupportedNotInstalled", "1.0.0", "1", "1.0.0", "UnityShowGuideInstall", "")]
    [InlineData("UnsupportedDeviceNotCapable", "1.0.0", "1", "1.0.0", "UnitySplashHide,UnityOnly2DModel False", "")]
    public void VersionCheckRoutesByARCoreAndTheStoredCameraResult(string status, string version, string isRecord, string current, string calls, string storedRecord)
    {
        Assert.Equal(calls, string.Join(",", CheckVersion(status, version, isRecord, current)));
        Assert.Equal(storedRecord, PlayerPrefs.GetString("IsRecord"));
        // Current holds the reported version only for Supported statuses other than
        // SupportedNotInstalled, and is empty otherwise.
        Assert.Equal(status.StartsWith("Supported") && status != "SupportedNotInstalled" ? version : "", PlayerPrefs.GetString("Current"));
    }

    [Fact]
    public void ServerDownGivesATipAndNothingMore()
    {
        // Port 9 on loopback is expected to have no server, so the check fails and only the
        // network tip is sent.
        Assert.Equal(new[] { "UnityTips 1 网络连接不顺啊..." }, CheckVersion(null, "1.0.0", "1", "1.0.0", "http://127.0.0.1:9"));
    }
}
