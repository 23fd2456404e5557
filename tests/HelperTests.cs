/*
 * Tests the markers' helpers: pinch zoom, GPS camera placement, the latitude/longitude
 * conversions, watermarking, MD5 text, delayed coroutines and placement ahead of the camera, plus
 * guide deletion and the simulate-mode buttons. Scene tests use MarkerScene's start helpers and
 * advance frames with Run and RunUntil, while pure helpers are called directly.
 */
using System.Globalization;
using UnityEngine;

public class HelperTests : MarkerScene
{
    static float Distance(GameObject a, Vector3 b)
    {
        return Vector3.Distance(a.transform.localPosition, b);
    }

    [Fact]
    public void PinchPullsMarkersToTheCameraAndSendsThemBack()
    {
        LaterStartWithAllMarkers();
        GameObject text = Makers["text-1"].GameObject;
        Vector3 stored = TouchControl.Parse(Makers["text-1"].Vector3);
        float before = Distance(text, Vector3.zero);
        // Pinching from 100 to 600 pulls text-1 in by 0.4 to 0.6 units.
        Run("pinch 100 600");
        Assert.InRange(Distance(text, Vector3.zero), before - 0.6f, before - 0.4f);
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The outward pinches run under de-DE, which writes decimals with a comma; finally
        // restores the culture so later tests are unaffected.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // Two outward pinches against one inward must still end within 0.1 of the stored
            // position, so the push back stops there.
            Run("pinch 600 100");
            Run("pinch 600 100");
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.True(Distance(text, stored) < 0.1f);
    }

    [Fact]
    public void GpsPlacesTheARCameraWhereLatLongPutsTheFix()
    {
        Start();
        // Before any gps command the fix counts as 0, 0. Positions are compared as ToString prints
        // them, at its rounding.
        Run("send SetCamera RefreshGps");
        Assert.Equal(LatLong.LatLonToVec(0, 0, 1000).position.ToString(), GameObject.Find("ARCamera").transform.position.ToString());
        Run("gps 22.7236 114.2167");
        Run("send SetCamera RefreshGps");
        Assert.Equal(LatLong.LatLonToVec(22.7236f, 114.2167f, 1000).position.ToString(), GameObject.Find("ARCamera").transform.position.ToString());
        Assert.NotEqual(LatLong.LatLonToVec(0, 0, 1000).position.ToString(), GameObject.Find("ARCamera").transform.position.ToString());
    }

    [Fact]
    public void LatLonToVecOnTheEllipsoidAndOnTheSphere()
    {
        double lat = 60 * Math.PI / 180, lon = 30 * Math.PI / 180;
        // w is 6378.137 / sqrt(1 − e2·sin²lat), with e2 the constant shown.
        double w = 6378.137 / Math.Sqrt(1 - 0.006694380004260718 * Math.Sin(lat) * Math.Sin(lat));
        // The degree overload with 1000 is expected to give y 0, and (w + 1000)·cos lat split by
        // cos lon on x and sin lon on z.
        Vector3 ellipsoid = new Vector3((float)((w + 1000) * Math.Cos(lat) * Math.Cos(lon)), 0, (float)((w + 1000) * Math.Cos(lat) * Math.Sin(lon)));
        Assert.True(Vector3.Distance(ellipsoid, LatLong.LatLonToVec(60, 30, 1000).position) < 0.01f);
        Vector3 sphere = new Vector3((float)(12756 * Math.Cos(lat) * Math.Cos(lon)), 0, (float)(12756 * Math.Cos(lat) * Math.Sin(lon)));
        // The two-argument overload takes radians and uses 12756 in place of w + 1000.
        Assert.True(Vector3.Distance(sphere, LatLong.LatLonToVec(lat, lon).position) < 0.01f);
    }

    [Fact]
    public void VecToLatLonReadsAnEarthCentredPointInLatLonToVecsAxes()
    {
        double lat = 30 * Math.PI / 180, lon = 60 * Math.PI / 180, e2 = 0.006694380004260718;
        double n = 6378.137 / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));
        // A point 1 unit above the surface at 30°, 60°, with the polar axis on y and the same x/z
        // layout as LatLonToVec.
        Vector3 point = new Vector3((float)((n + 1) * Math.Cos(lat) * Math.Cos(lon)), (float)((n * (1 - e2) + 1) * Math.Sin(lat)), (float)((n + 1) * Math.Cos(lat) * Math.Sin(lon)));
        LatLong.GPS gps = LatLong.VecToLatLon(point);
        Assert.Equal(30, gps.latitude, 3);
        Assert.Equal(60, gps.longitude, 3);
        // Only longitude survives a LatLonToVec round trip, since that method sets y to 0.
        Assert.Equal(60, LatLong.VecToLatLon(LatLong.LatLonToVec(30, 60, 1000).position).longitude, 3);
    }

    [Fact]
    public void WatermarkBlendsByItsAlphaAboveTheBottomCentre()
    {
        Texture2D background = new Texture2D(9, 8), mark = new Texture2D(3, 2);
        for (int i = 0; i < 72; i++)
        {
            background.SetPixel(i % 9, i / 9, new Color(1, 1, 1, 1));
        }
        for (int i = 0; i < 6; i++)
        {
            mark.SetPixel(i % 3, i / 3, new Color(1, 0, 0, 1));
        }
        mark.SetPixel(1, 1, new Color(0, 0, 1, 0.5f));
        CreateTexture2D.AddWatermark(background, mark);
        for (int i = 0; i < 72; i++)
        {
            int x = i % 9, y = i / 9;
            // The mark is centred horizontally, (9 − 3) / 2 = 3, and two rows up, so it covers x
            // 3..5 and y 2..3.
            bool marked = x >= 3 && x < 6 && y >= 2 && y < 4;
            // Opaque mark pixels replace the background. The half-alpha one at (4,3) moves every
            // channel halfway from white to (0,0,1,0.5), giving (0.5,0.5,1,0.75).
            Color expected = !marked ? new Color(1, 1, 1, 1) : x == 4 && y == 3 ? new Color(0.5f, 0.5f, 1, 0.75f) : new Color(1, 0, 0, 1);
            Assert.Equal(expected, background.GetPixel(x, y));
        }
    }

    [Fact]
    public void Md5SumIsLowercaseHex()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MarkerRequest.Md5Sum("abc"));
        // A non-ASCII input fixes which byte encoding is hashed.
        Assert.Equal("a7bac2239fcdcb3a067903d8077c4a07", MarkerRequest.Md5Sum("中文"));
    }

    [Fact]
    public void DelayedActionAndBlockedClicksWaitTheirTime()
    {
        Start();
        bool done = false;
        GameObject button = new GameObject("button");
        BoxCollider collider = button.AddComponent<BoxCollider>();
        MakerManager.Inst.StartCoroutine(DelayDoAction.DelayToInvokeDo(() => done = true, 0.5f));
        MakerManager.Inst.StartCoroutine(DelayDoAction.PreventDuplicateClicks(0.5f, button));
        // Both 0.5 s waits must still be running after 29 frames and must end on the 30th.
        for (int frame = 0; frame < 29; frame++)
        {
            PlayerLoop.RunFrame();
        }
        Assert.False(done || collider.enabled);
        PlayerLoop.RunFrame();
        Assert.True(done && collider.enabled);
    }

    [Fact]
    public void CurrentMarkerAndNoticeStandAheadOfTheCamera()
    {
        Start();
        Camera.main.transform.position = new Vector3(1, 1, 0);
        GameObject marker = new GameObject("marker"), notice = new GameObject("notice");
        SetMaker.Inst.SetCurrentMarker(marker, 2);
        SetMaker.Inst.SetCurrentPos(notice, 3);
        Assert.Equal("(1.0, 1.0, 2.0)", marker.transform.position.ToString());
        // The marker faces back toward the camera, which looks along +z.
        Assert.Equal("(0.0, 0.0, -1.0)", marker.transform.forward.ToString());
        Assert.Equal("(1.0, 1.0, 3.0)", notice.transform.position.ToString());
    }

    [Fact]
    public void DeleteMarkerGuideRemovesGuideMarkersOnly()
    {
        Start(null, false, null, "IsRecord", "1");
        Run("send MainScriptsObj receiveLALUnity " + Location());
        RunUntil(() => Makers.Count == 2);
        Run("send MainScriptsObj publishMarkerUnity {\"id\":\"new-1\",\"markerType\":1} " + Me);
        RunUntil(() => Makers.Count == 3);
        MakerManager.Inst.DeleteMarkerGuide();
        // Both guide markers go, while the published new-1 stays.
        Assert.Equal(new[] { "new-1" }, Makers.Keys);
    }

    [Fact]
    public void SimulateModeLoadsWithoutTheActivityAndItsButtonsWork()
    {
        Start(null, true);
        RunUntil(() => Makers.Count == 6);
        Assert.Empty(Calls);
        Assert.Equal("刷新, Set0, Set1, ins, previewPhotoAlbum, shootComplete", string.Join(", ", GUI.drawn));
        // These clicks leave only picture-1. Clicking 275,275 then moves it 1 to 2 units from the
        // origin.
        Run("click 675 75");
        Run("click 275 75");
        RunUntil(() => Makers.Count == 1);
        Run("wait 0.5");
        Vector3 before = Makers["picture-1"].GameObject.transform.position;
        Run("click 275 275");
        RunUntil(() => Makers.ContainsKey("picture-1") && Makers["picture-1"].GameObject.transform.position.ToString() != before.ToString());
        Assert.InRange(Vector3.Distance(Makers["picture-1"].GameObject.transform.position, Vector3.zero), 1, 2);
        Run("click 475 75");
        // The one-second wait matches the window in which
        // RefreshLoadsAgainAndDropsASecondCallWithinASecond shows that a repeat refresh is
        // dropped.
        Run("wait 1");
        Run("click 275 75");
        RunUntil(() => Makers.Count == 6);
    }
}
