/*
 * Tests taps on markers: opening detail dialogs, liking and unliking against the marker server,
 * and voice playback with its animations. It also covers GIF frame delays and dropping a second
 * tap that comes within half a second. Taps go through Tap, whose leading wait makes each tap a
 * fresh one. Like counts are checked both in the scene and through the server's list endpoint.
 */
using System.Text.Json.Nodes;
using UnityEngine;

public class TapTests : MarkerScene
{
    static void Tap(string path)
    {
        // The 0.6 s wait is longer than the half-second guard, so a tap right after another one
        // still registers.
        Run("wait 0.6");
        Run("click " + path);
    }

    static AudioSource Voice(string id)
    {
        return Host.Find("ShowHideMaker/" + id + "/voiceFrame").GetComponent<AudioSource>();
    }

    static bool StopAudioShown => Host.Find("Main_UI/StopAudio").activeSelf;

    /// <summary>The voice animations' frames, then again a little later.</summary>
    static (string, string)[] Animation(params string[] paths)
    {
        // Returns (before, after) texture names for each path, taken 0.15 s apart. A running
        // animation gives differing names, while a still one gives the same name twice.
        string[] before = paths.Select(p => TextureOf(p).name).ToArray();
        Run("wait 0.15");
        return before.Zip(paths.Select(p => TextureOf(p).name)).ToArray();
    }

    static void AssertStill(string id)
    {
        // A still voice animation stays on "gif frame 0" at both samples.
        Assert.All(Animation("ShowHideMaker/" + id + "/voiceFramexulei"), f => Assert.Equal(("gif frame 0", "gif frame 0"), f));
    }

    static int ServerCount(string id)
    {
        // Reads diggCount of the marker with this id from the server's list. First throws if the
        // id is missing.
        string list = new HttpClient().GetStringAsync(Server + "/marker/now/space/list?longitude=114.2167&latitude=22.7236&tag=0").Result;
        return (int)JsonNode.Parse(list)["data"].AsArray().First(m => (string)m["id"] == id)["diggCount"];
    }

    [Fact]
    public void TapOnContentPictureOrMinutePageOpensTheDetails()
    {
        LaterStartWithAllMarkers();
        RunUntil(() => Host.Find("ShowHideMaker/picture-1/picture_v").activeSelf);
        GameObject sign = new GameObject("sign"), board = new GameObject("board");
        board.transform.SetParent(sign.transform);
        board.AddComponent<BoxCollider>();
        // This collider belongs to no marker, so tapping it must open no details.
        sign.transform.position = new Vector3(0, -2, 1.5f);
        Tap("sign/board");
        Assert.DoesNotContain(Calls, c => c.StartsWith("UnityPreviewMarkerDetailDialogs"));
        foreach (string path in new[] { "text-1/content", "picture-1/picture_v", "voice-1/minutePage" })
        {
            Tap("ShowHideMaker/" + path);
            string id = path.Split('/')[0];
            // The call is the prefix followed by the marker's JSON. Its id must equal the first
            // path segment, for example text-1.
            Assert.Equal(id, (string)JsonNode.Parse(Calls.Last().Substring("UnityPreviewMarkerDetailDialogs ".Length))["id"]);
        }
    }

    [Fact]
    public void TapOnTheLikeIconLikesAndUnlikesWithAToken()
    {
        LaterStartWithAllMarkers();
        int before = ServerCount("gif-1");
        Tap("ShowHideMaker/gif-1/diggCount_icon");
        // The like goes to the server and back, so the test waits until the shown count becomes
        // before + 1.
        RunUntil(() => Text("ShowHideMaker/gif-1/diggCount_num") == (before + 1).ToString());
        Assert.Equal("ICON-like-pre", TextureOf("ShowHideMaker/gif-1/diggCount_icon").name);
        Assert.Equal(before + 1, ServerCount("gif-1"));
        Tap("ShowHideMaker/gif-1/diggCount_icon");
        RunUntil(() => Text("ShowHideMaker/gif-1/diggCount_num") == before.ToString());
        Assert.Equal("ICON-like-n", TextureOf("ShowHideMaker/gif-1/diggCount_icon").name);
        Assert.Equal(before, ServerCount("gif-1"));
    }

    [Fact]
    public void TapOnTheLikeIconWithoutATokenAsksToLogIn()
    {
        // With an empty token, the tap asks the activity to log in, and the count stays at 0 after
        // half a second.
        LaterStartWithAllMarkers("");
        Tap("ShowHideMaker/gif-1/diggCount_icon");
        Assert.Equal("UnityLogin", Calls.Last());
        Run("wait 0.5");
        Assert.Equal("0", Text("ShowHideMaker/gif-1/diggCount_num"));
    }

    [Fact]
    public void NonZeroCodeFromALikeChangesNothing()
    {
        LaterStart("1");
        // unknown-1 is published with 2 likes. The expectation is that its like returns a non-zero
        // code, which leaves the count at 2 and userDigged at 0.
        Run("send MainScriptsObj publishMarkerUnity {\"id\":\"unknown-1\",\"markerType\":1,\"diggCount\":2} " + Me);
        RunUntil(() => Makers.ContainsKey("unknown-1"));
        Tap("ShowHideMaker/unknown-1/diggCount_icon");
        Run("wait 1");
        Assert.Equal("2", Text("ShowHideMaker/unknown-1/diggCount_num"));
        Assert.Equal(0, Makers["unknown-1"].MarkerProperty.userDigged);
    }

    [Fact]
    public void ClosingTheDetailsShowsTheirLikeUnlessTheJsonIsMalformed()
    {
        LaterStartWithAllMarkers();
        Run("send MainScriptsObj closeMarkerDetailDialogsUnity {\"id\":\"text-1\",\"diggCount\":9,\"userDigged\":1}");
        Assert.Equal("9", Text("ShowHideMaker/text-1/diggCount_num"));
        Assert.Equal("ICON-like-pre", TextureOf("ShowHideMaker/text-1/diggCount_icon").name);
        // This JSON is cut short, so the message must change nothing and the count stays 9.
        Run("send MainScriptsObj closeMarkerDetailDialogsUnity {\"id\":\"text-1\",\"diggCount\":");
        Assert.Equal("9", Text("ShowHideMaker/text-1/diggCount_num"));
    }

    [Fact]
    public void VoicePlaysStopsEndsAndSwitches()
    {
        LaterStartWithAllMarkers();
        Run("wait 8");
        // voice-2's media is served by the marker server with a duration of 2.
        Run("send MainScriptsObj publishMarkerUnity {\"id\":\"voice-2\",\"markerType\":3,\"markerMedias\":[{\"mediaKey\":\"" + Server + "/media/voice.wav\",\"mediaType\":\"wav\",\"duration\":2}]} " + Me);
        RunUntil(() => Makers.ContainsKey("voice-2") && Voice("voice-2").clip != null && Voice("voice-1").clip != null);
        AssertStill("voice-1");
        Tap("ShowHideMaker/voice-1/voiceFrame");
        Assert.True(Voice("voice-1").isPlaying && StopAudioShown);
        Assert.All(Animation("ShowHideMaker/voice-1/voiceFramexulei", "Main_UI/StopAudio/StopAudioIco"), f => Assert.NotEqual(f.Item1, f.Item2));
        Tap("ShowHideMaker/voice-1/voiceFrame");
        Assert.False(Voice("voice-1").isPlaying || StopAudioShown);
        AssertStill("voice-1");
        Tap("ShowHideMaker/voice-1/voiceFrame");
        // Starting voice-2 must stop voice-1.
        Tap("ShowHideMaker/voice-2/voiceFrame");
        Assert.True(Voice("voice-2").isPlaying && !Voice("voice-1").isPlaying);
        // Tap's 0.6 s plus 1.6 s makes 2.2 s since voice-2 started, which is past its duration of
        // 2. By then it has ended by itself and the stop button is hidden.
        Run("wait 1.6");
        Assert.False(Voice("voice-2").isPlaying || StopAudioShown);
        AssertStill("voice-2");
        Tap("ShowHideMaker/voice-1/voiceFrame");
        // stopVoiceUnity from the activity stops the voice that is playing.
        Run("send MainScriptsObj stopVoiceUnity");
        Assert.False(Voice("voice-1").isPlaying || StopAudioShown);
        AssertStill("voice-1");
    }

    /// <summary>How many frames each of the GIF's pictures stays, in the GIF's order.</summary>
    static List<int> Delays(string path)
    {
        // Keyed by frame name, so a picture seen again overwrites its own entry, and the values
        // come out sorted by name.
        SortedDictionary<string, int> delays = new SortedDictionary<string, int>();
        string shown = TextureOf(path).name;
        for (int frame = 1, since = -1; frame <= 90; frame++)
        {
            PlayerLoop.RunFrame();
            if (TextureOf(path).name != shown)
            {
                if (since >= 0)
                {
                    // Timing starts at the first change, because the first picture may already
                    // have been shown for part of its time. A change at frame 4 followed by one at
                    // frame 10 records 6 for the picture shown from frame 4.
                    delays[shown] = frame - since;
                }
                shown = TextureOf(path).name;
                since = frame;
            }
        }
        return delays.Values.ToList();
    }

    [Fact]
    public void EachPictureShowsItsOwnPictureAndEachGifItsOwnFramesAtTheirDelays()
    {
        LaterStart("0", "22.7436");
        RunUntil(() => Makers.Count == 3 && new[] { "landscape-1", "gif-2", "gif-3" }.All(id => TextureOf("ShowHideMaker/" + id + "/picture_a") != null));
        // Within the 90 sampled frames, gif-2 shows pictures lasting 6, 12 and 18 frames, and
        // gif-3 shows pictures lasting 3 and 15.
        Assert.Equal(new[] { 6, 12, 18 }, Delays("ShowHideMaker/gif-2/picture_a"));
        Assert.Equal(new[] { 3, 15 }, Delays("ShowHideMaker/gif-3/picture_a"));
        Assert.Equal((40, 30), (TextureOf("ShowHideMaker/landscape-1/picture_a").width, TextureOf("ShowHideMaker/landscape-1/picture_a").height));
        Assert.Equal(6, TextureOf("ShowHideMaker/gif-3/picture_a").width);
    }

    [Fact]
    public void SecondTapWithinHalfASecondIsIgnored()
    {
        LaterStartWithAllMarkers();
        Tap("ShowHideMaker/text-1/content");
        // This raw click skips Tap's wait, so it arrives within half a second and is ignored.
        Run("click ShowHideMaker/text-1/content");
        Assert.Single(Calls, c => c.StartsWith("UnityPreviewMarkerDetailDialogs"));
        Tap("ShowHideMaker/text-1/content");
        Assert.Equal(2, Calls.Count(c => c.StartsWith("UnityPreviewMarkerDetailDialogs")));
    }
}
