/*
 * Tests shooting mode, which is opened by a message from the activity. Tapping the camera button
 * saves a photo, and holding it records a video until release or until the bar fills. The tests
 * also cover landscape turns, retake, switching between front and back cameras, the album picture,
 * and the two ways of leaving the mode. Results are checked through the recorded
 * UnityShootComplete calls, the files those calls name, and the active state and images of the
 * children of Pelratec_View.
 */
using StbImageSharp;
using UnityEngine;
using UnityEngine.UI;

public class ShootingTests : MarkerScene
{
    static bool Shown(string part)
    {
        return Host.Find("Pelratec_View/" + part).activeSelf;
    }

    static string Shot(string type)
    {
        // Single throws if there is no completion of that type or more than one. The call is split
        // on spaces and the third word is returned, so "UnityShootComplete 0 P" gives P.
        return Calls.Single(c => c.StartsWith("UnityShootComplete " + type)).Split(' ')[2];
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Runs frames back to back with no real-time wait, unlike RunUntil, which waits 1/60 s
            // per step.
            PlayerLoop.RunFrame();
        }
    }

    static void OpenShootingMode()
    {
        Start();
        Run("send MainScriptsObj openShootingModeUnity");
    }

    [Fact]
    public void ShootingModeShowsItsButtonsAndHidesTheMarkers()
    {
        LaterStartWithAllMarkers();
        Run("send MainScriptsObj openShootingModeUnity");
        Assert.True(Shown("Back") && Shown("Btn_Camera") && Shown("Photo") && Shown("Reversal"));
        Assert.Null(GameObject.Find("text-1"));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<MD5Name>());
    }

    [Fact]
    public void TapTakesAPhotoOfTheScreenWithAFlash()
    {
        OpenShootingMode();
        List<string> saved = new List<string>();
        // Before any shot, SavePhotoToAlbum calls nothing back.
        CapturePhoto.instance.SavePhotoToAlbum(saved.Add);
        Assert.Empty(saved);
        // Gives the main camera its own target so the test can check that the shot puts this same
        // texture back afterwards.
        RenderTexture target = Camera.main.targetTexture = new RenderTexture(4, 4, 3);
        Run("press Btn_Camera");
        Run("release Btn_Camera");
        Assert.True(Shown("image_"));
        Run("dump");
        Assert.False(Shown("image_"));
        Assert.Same(target, Camera.main.targetTexture);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the target
        // texture was not destroyed.
        Assert.False(target == null);
        string photo = Shot("0");
        Assert.StartsWith(ConstantValue.photoPath, photo);
        ImageInfo info = ImageInfo.FromStream(File.OpenRead(photo)).Value;
        // The photo has the screen size of 1080 by 1920, which is also what
        // HoldUntilTheBarIsFullStopsOnce restores the screen to.
        Assert.Equal((1080, 1920), (info.Width, info.Height));
        Assert.DoesNotContain(Calls, c => c.StartsWith("UnityShootComplete 1"));
    }

    [Theory]
    [InlineData("LandscapeLeft")]
    [InlineData("LandscapeRight")]
    public void LandscapePhotoIsTurnedAQuarter(string orientation)
    {
        OpenShootingMode();
        // A shot taken in landscape is saved turned a quarter, so 1080x1920 becomes 1920x1080.
        // Portrait is set again before the file is read.
        Run("orientation " + orientation);
        Run("press Btn_Camera");
        Run("release Btn_Camera");
        Run("orientation Portrait");
        ImageInfo info = ImageInfo.FromStream(File.OpenRead(Shot("0"))).Value;
        Assert.Equal((1920, 1080), (info.Width, info.Height));
    }

    [Fact]
    public void TurnsPutEveryPixelWhereTheTurnTakesIt()
    {
        Texture2D source = new Texture2D(3, 2);
        for (int x = 0; x < 3; x++)
        {
            for (int y = 0; y < 2; y++)
            {
                // Each pixel's colour encodes its position, with red as x and green as y, so a
                // moved pixel can be traced.
                source.SetPixel(x, y, new Color(x, y, 1, 1));
            }
        }
        Texture2D left = CreateTexture2D.rotateLeft(source), right = CreateTexture2D.rotateRight(source);
        Assert.Equal((2, 3), (left.width, left.height));
        for (int x = 0; x < 3; x++)
        {
            for (int y = 0; y < 2; y++)
            {
                // rotateLeft sends (x, y) to (1 - y, x) and rotateRight sends it to (y, 2 - x).
                // For example, source (2, 0) lands at (1, 2) on the left turn and at (0, 0) on the
                // right turn.
                Assert.Equal(source.GetPixel(x, y), left.GetPixel(1 - y, x));
                Assert.Equal(source.GetPixel(x, y), right.GetPixel(y, 2 - x));
            }
        }
    }

    [Fact]
    public void HoldRecordsAVideoUntilRelease()
    {
        OpenShootingMode();
        Run("press Btn_Camera");
        // Forty frames count as a hold rather than a tap: Back and Photo hide, and the Loading bar
        // is partly filled.
        Frames(40);
        Assert.False(Shown("Back") || Shown("Photo"));
        Assert.InRange(Host.Find("Pelratec_View/Loading").GetComponent<Image>().fillAmount, 0.01f, 0.99f);
        Run("release Btn_Camera");
        Assert.True(Shown("Back") && Shown("Photo"));
        string video = Shot("1");
        Assert.StartsWith(ConstantValue.videoPath, video);
        // FF D8 is the JPEG start-of-image marker, so the video file begins with a JPEG image.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(video).Take(2));
        Assert.DoesNotContain(Calls, c => c.StartsWith("UnityShootComplete 0"));
    }

    [Fact]
    public void HoldUntilTheBarIsFullStopsOnce()
    {
        // Screen is shared by every test, so the small size is put back in finally.
        Screen.width = 108;
        Screen.height = 192;
        try
        {
            OpenShootingMode();
            Run("press Btn_Camera");
            // A thousand frames fill the bar, so recording stops by itself and the bar resets to
            // 0. The later release must not send a second video completion.
            Frames(1000);
            Assert.True(Shown("Back") && Shown("Photo"));
            Assert.Equal(0, Host.Find("Pelratec_View/Loading").GetComponent<Image>().fillAmount);
            Run("release Btn_Camera");
            Assert.Single(Calls, c => c.StartsWith("UnityShootComplete 1"));
        }
        finally
        {
            Screen.width = 1080;
            Screen.height = 1920;
        }
    }

    [Fact]
    public void RetakeDeletesTheLastPhoto()
    {
        OpenShootingMode();
        Run("press Btn_Camera");
        Run("release Btn_Camera");
        Assert.True(File.Exists(Shot("0")));
        Run("send CapturePhoto RePhotoGraphy");
        // RePhotoGraphy removes the file named by the photo completion.
        Assert.False(File.Exists(Shot("0")));
    }

    [Fact]
    public void ReversalSwitchesFrontAndBackInTurnFromTheBackEachTime()
    {
        OpenShootingMode();
        // Releases alternate the camera starting from the back, giving front, back, front. The
        // pressed icon goes with the front camera.
        foreach (var (direction, icon) in new[] { ("FrontFacing", "icon_TP_pressed"), ("BackFacing", "icon_TP_normal"), ("FrontFacing", "icon_TP_pressed") })
        {
            Run("release Reversal");
            Assert.Contains("session camera: " + direction, Host.Dump());
            Assert.Equal(icon, Host.Find("Pelratec_View/Reversal").GetComponent<Image>().sprite.name);
        }
        // Leaving and reopening the mode starts again from the back, so the first release gives
        // the front camera once more.
        Run("release Back");
        Run("send MainScriptsObj openShootingModeUnity");
        Run("release Reversal");
        Assert.Contains("session camera: FrontFacing", Host.Dump());
    }

    [Fact]
    public void AlbumPictureShowsOnPhotoAndATapOpensTheAlbum()
    {
        OpenShootingMode();
        Run("press Btn_Camera");
        Run("release Btn_Camera");
        Run("send MainScriptsObj GetPhotopath " + Shot("0"));
        // The picture loads over frames, so the test waits for a sprite to appear. The dump then
        // shows it at the photo's size of 1080x1920.
        RunUntil(() => Host.Find("Pelratec_View/Photo").GetComponent<Image>().sprite != null);
        Assert.Contains("Pelratec_View/Photo (0.0, 0.0, 0.0) sprite=1080x1920", Host.Dump());
        Run("send MainScriptsObj GetPhotopath " + Path.Combine(AppContext.BaseDirectory, "data", "media", "avatar.png"));
        // A second path replaces the sprite. The test waits for the texture width to reach 16.
        RunUntil(() => Host.Find("Pelratec_View/Photo").GetComponent<Image>().sprite.texture.width == 16);
        Run("release Photo");
        Assert.Equal("UnityPreviewPhotoAlbum", Calls.Last());
    }

    [Theory]
    [InlineData("send MainScriptsObj restoreSpaceMode")]
    [InlineData("release Back")]
    public void LeavingShootingModeRestoresTheSpace(string leave)
    {
        // A voice is playing before shooting mode opens, and the two Reversal releases leave the
        // camera on the back. Both ways of leaving must stop the voice, show the markers, hide the
        // shooting buttons and end with UnityRestoreSpaceMode.
        LaterStartWithAllMarkers();
        RunUntil(() => Host.Find("ShowHideMaker/voice-1/voiceFrame").GetComponent<AudioSource>().clip != null);
        Run("click ShowHideMaker/voice-1/voiceFrame");
        Assert.True(Host.Find("ShowHideMaker/voice-1/voiceFrame").GetComponent<AudioSource>().isPlaying);
        Run("send MainScriptsObj openShootingModeUnity");
        Run("release Reversal");
        Run("release Reversal");
        Run(leave);
        Assert.False(Shown("Back") || Shown("Btn_Camera") || Shown("Photo") || Shown("Reversal"));
        Assert.True(GameObject.Find("text-1") != null);
        Assert.False(Host.Find("ShowHideMaker/voice-1/voiceFrame").GetComponent<AudioSource>().isPlaying);
        Assert.Contains("session camera: BackFacing", Host.Dump());
        Assert.Equal("UnityRestoreSpaceMode", Calls.Last());
    }
}
