/*
 * Checks that a plain start builds the marker root and the Loading view and sends only UnityStart.
 * It also checks that a camera status message is stored under IsRecord as received.
 */
using UnityEngine;

public class StartTests : SceneTest
{
    [Fact]
    public void StartBuildsTheSceneAndTellsTheActivity()
    {
        Start();
        Assert.Equal(new[] { "UnityStart" }, Calls);
        Assert.Contains("ShowHideMaker (0.0, 0.0, 0.0)", Host.Dump());
        Assert.Contains("Pelratec_View/Loading", Host.Dump());
    }

    [Theory]
    [InlineData("0", "0")]
    [InlineData("1", "1")]
    public void CameraStatusIsStored(string status, string stored)
    {
        Start();
        Run("send MainScriptsObj sendCameraStatusUnity " + status);
        Assert.Equal(stored, PlayerPrefs.GetString("IsRecord"));
    }
}
