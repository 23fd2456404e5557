using System.Text.Json.Nodes;
using UnityEngine;

public class TapTests : MarkerScene
{
    static void Tap(string path)
    {
        Run("wait 0.6");
        Run("click " + path);
    }

    static AudioSource Voice(string id)
    {
        return Host.Find("ShowHideMaker/" + id + "/voiceFrame").GetComponent<AudioSource>();
    }

    static bool StopAudioShown => Host.Find("Main_UI/StopAudio").activeSelf;

    static int ServerCount(string id)
    {
        string list = new HttpClient().GetStringAsync(Server + "/marker/now/space/list?longitude=114.2167&latitude=22.7236&tag=0").Result;
        return (int)JsonNode.Parse(list)["data"].AsArray().First(m => (string)m["id"] == id)["diggCount"];
    }

    [Fact]
    public void TapOnContentPictureOrMinutePageOpensTheDetails()
    {
        LaterStartWithAllMarkers();
        RunUntil(() => Host.Find("ShowHideMaker/picture-1/picture_v").activeSelf);
        foreach (string path in new[] { "text-1/content", "picture-1/picture_v", "voice-1/minutePage" })
        {
            Tap("ShowHideMaker/" + path);
            string id = path.Split('/')[0];
            Assert.Equal(id, (string)JsonNode.Parse(Calls.Last().Substring("UnityPreviewMarkerDetailDialogs ".Length))["id"]);
        }
    }

    [Fact]
    public void TapOnTheLikeIconLikesAndUnlikesWithAToken()
    {
        LaterStartWithAllMarkers();
        Run("send MainScriptsObj receiveLALUnity " + Location());
        int before = ServerCount("gif-1");
        Tap("ShowHideMaker/gif-1/diggCount_icon");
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
        LaterStartWithAllMarkers();
        Tap("ShowHideMaker/gif-1/diggCount_icon");
        Assert.Equal("UnityLogin", Calls.Last());
        Run("wait 0.5");
        Assert.Equal("0", Text("ShowHideMaker/gif-1/diggCount_num"));
    }

    [Fact]
    public void NonZeroCodeFromALikeChangesNothing()
    {
        LaterStart("1");
        Run("send MainScriptsObj publishMarkerUnity {\"id\":\"unknown-1\",\"markerType\":1,\"diggCount\":2} " + Me);
        RunUntil(() => Makers.ContainsKey("unknown-1"));
        Run("send MainScriptsObj receiveLALUnity " + Location());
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
        Run("send MainScriptsObj closeMarkerDetailDialogsUnity {\"id\":\"text-1\",\"diggCount\":");
        Assert.Equal("9", Text("ShowHideMaker/text-1/diggCount_num"));
    }

    [Fact]
    public void VoicePlaysStopsEndsAndSwitches()
    {
        LaterStartWithAllMarkers();
        Run("wait 8");
        Run("send MainScriptsObj publishMarkerUnity {\"id\":\"voice-2\",\"markerType\":3,\"markerMedias\":[{\"mediaKey\":\"" + Server + "/media/voice.wav\",\"mediaType\":\"wav\",\"duration\":2}]} " + Me);
        RunUntil(() => Makers.ContainsKey("voice-2") && Voice("voice-2").clip != null && Voice("voice-1").clip != null);
        Tap("ShowHideMaker/voice-1/voiceFrame");
        Assert.True(Voice("voice-1").isPlaying && StopAudioShown);
        Tap("ShowHideMaker/voice-1/voiceFrame");
        Assert.False(Voice("voice-1").isPlaying || StopAudioShown);
        Tap("ShowHideMaker/voice-1/voiceFrame");
        Tap("ShowHideMaker/voice-2/voiceFrame");
        Assert.True(Voice("voice-2").isPlaying && !Voice("voice-1").isPlaying);
        Run("wait 1.6");
        Assert.False(Voice("voice-2").isPlaying || StopAudioShown);
        Tap("ShowHideMaker/voice-1/voiceFrame");
        Run("send MainScriptsObj stopVoiceUnity");
        Assert.False(Voice("voice-1").isPlaying || StopAudioShown);
    }

    [Fact]
    public void GifShowsItsFramesAtTheirDelays()
    {
        LaterStartWithAllMarkers();
        RunUntil(() => TextureOf("ShowHideMaker/gif-1/picture_a") != null);
        List<string> seen = new List<string>();
        for (int frame = 0; frame < 72; frame++)
        {
            seen.Add(TextureOf("ShowHideMaker/gif-1/picture_a").name);
            PlayerLoop.RunFrame();
        }
        List<int> runs = new List<int>();
        for (int i = 1, length = 1; i <= seen.Count; i++, length++)
        {
            if (i == seen.Count || seen[i] != seen[i - 1])
            {
                runs.Add(length);
                length = 0;
            }
        }
        int next = int.Parse(seen[0].Split(' ').Last());
        string[] order = seen.Distinct().ToArray();
        Assert.Equal(Enumerable.Range(0, 3).Select(k => "gif frame " + (next + k) % 3), order);
        int[] delays = { 6, 12, 18 };
        Assert.Equal(runs.Skip(1).Take(3), Enumerable.Range(1, 3).Select(k => delays[(next + k) % 3]));
    }

    [Fact]
    public void SecondTapWithinHalfASecondIsIgnored()
    {
        LaterStartWithAllMarkers();
        Tap("ShowHideMaker/text-1/content");
        Run("click ShowHideMaker/text-1/content");
        Assert.Single(Calls, c => c.StartsWith("UnityPreviewMarkerDetailDialogs"));
        Tap("ShowHideMaker/text-1/content");
        Assert.Equal(2, Calls.Count(c => c.StartsWith("UnityPreviewMarkerDetailDialogs")));
    }
}
