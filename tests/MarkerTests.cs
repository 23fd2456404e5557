/*
 * Scene tests for building, placing and removing markers. Each test starts through MarkerScene,
 * feeds messages and clicks with Run, waits with RunUntil, then checks the Makers registry and the
 * objects under ShowHideMaker. They cover first and later starts, the few-markers notice and
 * board, tags, refresh, publish, delete, simulate mode, server errors and failed downloads.
 */
using UnityEngine;

public class MarkerTests : MarkerScene
{
    static float FromCamera(GameObject marker)
    {
        return Vector3.Distance(marker.transform.position, Camera.main.transform.position);
    }

    static void AssertInView(GameObject marker, float near, float far)
    {
        // Viewport x and y within 0..1 mean the marker is inside the frame, and z > 0 means it is
        // in front of the camera rather than behind it.
        Vector3 view = Camera.main.WorldToViewportPoint(marker.transform.position);
        Assert.InRange(FromCamera(marker), near, far);
        Assert.True(view.z > 0 && view.x >= 0 && view.x <= 1 && view.y >= 0 && view.y <= 1);
    }

    [Fact]
    public void FirstStartPlacesTheGuideMarkersInView()
    {
        Start(null, false, null, "IsRecord", "1");
        Run("send MainScriptsObj receiveLALUnity " + Location());
        // The splash is hidden at once, yet after half a second no marker exists, because the
        // guides arrive later.
        Assert.Contains("UnitySplashHide", Calls);
        Run("wait 0.5");
        Assert.Empty(Makers);
        RunUntil(() => Makers.Count == 2);
        foreach (string id in new[] { "guide-1", "guide-2" })
        {
            Assert.Equal(MakerManager.MakerType.Guide, Makers[id].MakerType);
            AssertInView(Makers[id].GameObject, 1, 5);
        }
        Assert.Equal("Start", PlayerPrefs.GetString("IsFristStart"));
    }

    [Fact]
    public void LaterStartBuildsAndScattersTheLocationsMarkers()
    {
        LaterStartWithAllMarkers();
        Assert.DoesNotContain("far-1", Makers.Keys);
        Assert.Equal("Alice ...", Text("ShowHideMaker/text-1/userName"));
        Assert.Equal("Morning coffee at the corner", Text("ShowHideMaker/text-1/content"));
        Assert.Equal("3", Text("ShowHideMaker/text-1/diggCount_num"));
        Assert.Equal("2\"", Text("ShowHideMaker/voice-1/voiceFrame_num"));
        Assert.Equal("ICON-like-pre", TextureOf("ShowHideMaker/voice-1/diggCount_icon").name);
        Assert.Equal("ICON-like-n", TextureOf("ShowHideMaker/text-1/diggCount_icon").name);
        // Images, the voice clip and the head picture arrive asynchronously, so the texture checks
        // wait for all of them first.
        RunUntil(() => TextureOf("ShowHideMaker/picture-1/picture_v") != null && TextureOf("ShowHideMaker/voice-1/voiceFrame") != null
            && Host.Find("ShowHideMaker/voice-1/voiceFrame").GetComponent<AudioSource>().clip != null && TextureOf("ShowHideMaker/text-1/Head") != null);
        Assert.Equal("My_Bg_V", TextureOf("ShowHideMaker/picture-1/picture_v/Bg").name);
        Assert.Null(TextureOf("ShowHideMaker/gif-1/picture_a/Bg"));
        Assert.Equal(40, TextureOf("ShowHideMaker/video-1/picture_a").width);
        Assert.StartsWith("gif frame", TextureOf("ShowHideMaker/gif-1/picture_a").name);
        Assert.False(Host.Find("ShowHideMaker/picture-1/Text_bg").activeSelf);
        // Five normal markers plus board-1 make up the six, and each object is named by its marker
        // id.
        List<GameObject> normal = Makers.Values.Where(m => m.MakerType == MakerManager.MakerType.Normal).Select(m => m.GameObject).ToList();
        Assert.Equal(5, normal.Count);
        foreach (GameObject marker in normal)
        {
            Assert.Equal(Makers[marker.name].MarkerProperty.id, marker.name);
            Assert.InRange(FromCamera(marker), 3, 5);
            // Scattering keeps every normal marker 3 to 5 units from the camera and more than 3
            // units from every other marker.
            Assert.All(normal.Where(o => o != marker), o => Assert.True(Vector3.Distance(o.transform.position, marker.transform.position) > 3));
        }
    }

    [Fact]
    public void FewMarkersShowTheNoticeAndTheBoardForEightSeconds()
    {
        LaterStartWithAllMarkers();
        // The notice is shown when the location has few markers. After 8 s both the notice and
        // board-1 are destroyed, and the board's registry entry is removed too.
        Assert.StartsWith("当前位置没有太多标记哦", Text("Flag(Clone)/title"));
        Assert.Equal(MakerManager.MakerType.Board, Makers["board-1"].MakerType);
        // board-1 stands closer than the normal markers, 1 to 1.5 units from the camera.
        AssertInView(Makers["board-1"].GameObject, 1, 1.5f);
        Run("wait 8");
        Assert.Throws<ArgumentException>(() => Host.Find("Flag(Clone)"));
        Assert.Throws<ArgumentException>(() => Host.Find("ShowHideMaker/board-1"));
        Assert.DoesNotContain("board-1", Makers.Keys);
        Run("send MainScriptsObj stopVoiceUnity");
        // restoreSpaceMode is answered with a UnityRestoreSpaceMode call.
        Run("send MainScriptsObj restoreSpaceMode");
        Assert.Contains("UnityRestoreSpaceMode", Calls);
    }

    [Fact]
    public void ScatteringWithNoMarkerInTheSceneStillKeepsTheCameraDistance()
    {
        Start();
        for (int i = 0; i < 20; i++)
        {
            GameObject placed = new GameObject("placed");
            placed.AddComponent<CybevikRetate>();
            // SetPos runs as a coroutine, and the test takes CybevikRetate.open turning false as
            // its end. Twenty runs check that the distance holds for each placement.
            MakerManager.Inst.StartCoroutine(SetMaker.Inst.SetPos(placed, Vector3.zero, new Vector3(10, 2, 10), new Vector2(3, 5), 3));
            RunUntil(() => !placed.GetComponent<CybevikRetate>().open);
            Assert.InRange(FromCamera(placed), 3, 5);
        }
    }

    [Fact]
    public void TagOneListsTheUsersOwnMarkers()
    {
        LaterStart("1");
        RunUntil(() => Makers.Count == 1);
        Assert.Equal(new[] { "picture-1" }, Makers.Keys);
        // No notice appears here, even though only a single marker is loaded.
        Assert.Null(GameObject.Find("Flag(Clone)"));
    }

    [Fact]
    public void TagOneWithNoMarkersShowsTheOtherNotice()
    {
        LaterStart("1", token: "");
        RunUntil(() => GameObject.Find("Flag(Clone)") != null);
        // With no markers for tag 1, the notice carries a different title from the few-markers
        // one.
        Assert.StartsWith("你还没有在这里发过标记噢", Text("Flag(Clone)/title"));
        Assert.Empty(Makers);
    }

    [Fact]
    public void RefreshLoadsAgainAndDropsASecondCallWithinASecond()
    {
        LaterStartWithAllMarkers();
        GameObject text = Makers["text-1"].GameObject;
        Run("send MainScriptsObj refreshMarkersUnity 1 " + Me);
        // The first refresh destroys the existing objects immediately, before any frame runs.
        Assert.True(text == null);
        RunUntil(() => Makers.Count == 1);
        // Sent within a second of the first, this refresh is dropped, so picture-1 keeps its
        // object instead of being rebuilt.
        Run("send MainScriptsObj refreshMarkersUnity 0 " + Me);
        Run("wait 1");
        Assert.Equal(new[] { "picture-1" }, Makers.Keys);
        Assert.True(Makers["picture-1"].GameObject != null);
    }

    [Fact]
    public void PublishedMarkerIsPlacedNearTheCameraInView()
    {
        LaterStart("1");
        Run("send MainScriptsObj publishMarkerUnity {\"id\":\"new-1\",\"markerType\":1,\"content\":\"Just posted\"} " + Me);
        RunUntil(() => Makers.ContainsKey("new-1"));
        // A published marker goes 1 to 2 units from the camera, nearer than the scattered ones.
        AssertInView(Makers["new-1"].GameObject, 1, 2);
        Assert.Equal("Just posted", Text("ShowHideMaker/new-1/content"));
    }

    [Fact]
    public void DeletedMarkerLeavesTheSceneAndTheRegistry()
    {
        LaterStartWithAllMarkers();
        Run("send MainScriptsObj deleteMarkerUnity {\"id\":\"gif-1\"}");
        // Removal from the registry and from the scene happens inside the message, without a frame
        // passing.
        Assert.DoesNotContain("gif-1", Makers.Keys);
        Assert.Throws<ArgumentException>(() => Host.Find("ShowHideMaker/gif-1"));
    }

    [Fact]
    public void NewListKeepsTheMarkersStillInItAndRemovesTheOthers()
    {
        Start(null, true);
        RunUntil(() => Makers.Count == 6);
        GameObject picture = Makers["picture-1"].GameObject;
        Run("click 675 75");
        Run("click 275 75");
        RunUntil(() => Makers.Count == 1);
        // A marker still in the new list keeps its original object rather than being rebuilt.
        Assert.Same(picture, Makers["picture-1"].GameObject);
        Assert.True(picture != null);
    }

    [Fact]
    public void SimulateRefreshBringsTheBoardBackForEightSeconds()
    {
        Start(null, true);
        RunUntil(() => Makers.Count == 6);
        // The first board is gone after 8 s. The refresh click creates it again with a fresh 8 s
        // lifetime.
        Run("wait 8");
        Run("click 275 75");
        RunUntil(() => Makers.ContainsKey("board-1") && Makers["board-1"].GameObject != null);
        Run("wait 8");
        Assert.DoesNotContain("board-1", Makers.Keys);
        Assert.Throws<ArgumentException>(() => Host.Find("ShowHideMaker/board-1"));
    }

    [Fact]
    public void NonZeroServerCodeBuildsNothing()
    {
        // A latitude of "nowhere" is expected to draw a non-zero server code, after which nothing
        // is built.
        LaterStart("0", "nowhere");
        Run("wait 1");
        Assert.Empty(Makers);
        Assert.Equal(0, Host.Find("ShowHideMaker").transform.childCount);
    }

    [Fact]
    public void FailedDownloadLeavesTheMarkerWithoutThatImage()
    {
        // Makes a copy of the test data without portrait.png and wave.gif, so those two downloads
        // fail.
        string data = Path.Combine(DataPath, "data-without-portrait");
        Directory.CreateDirectory(Path.Combine(data, "media"));
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
            if (!target.EndsWith("portrait.png") && !target.EndsWith("wave.gif"))
            {
                File.Copy(file, target, true);
            }
        }
        LaterStart(server: StartServer(data));
        // Waiting for the video thumbnail plus half a second gives the failed downloads time to
        // settle.
        RunUntil(() => Makers.Count == 6 && TextureOf("ShowHideMaker/video-1/picture_a") != null);
        Run("wait 0.5");
        // A failed image download leaves both picture objects of picture-1 inactive and hides
        // gif-1's picture.
        Assert.False(Host.Find("ShowHideMaker/picture-1/picture_v").activeSelf);
        Assert.False(Host.Find("ShowHideMaker/picture-1/picture_a").activeSelf);
        Assert.Null(TextureOf("ShowHideMaker/picture-1/picture_v"));
        Assert.False(Host.Find("ShowHideMaker/gif-1/picture_a").activeSelf);
    }
}
