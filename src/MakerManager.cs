/*
 * Loads map markers from a server, turns them into scene objects and handles taps on them. The
 * Serializable classes mirror JSON payloads: public fields are filled by name, and MarkerProperty
 * is also turned back into JSON for dialogs. MakerManager is a MonoBehaviour singleton. It asks
 * MarkerRequest for marker lists, has CreateMarker build each object, and has SetMaker coroutines
 * place it. It then records the object in the static Makers dictionary, which the delete, like and
 * voice code all read. Update raycasts taps each frame to open details, toggle likes or play voice
 * clips, and resets the audio UI when a clip ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
/// <summary>
/// One marker as read from JSON. userDigged is read as 0 for not liked by the current user and
/// anything else for liked, and the like code sets it to 1 or back to 0; coordinates are kept as
/// strings.
/// </summary>
[Serializable]
public class MarkerProperty{
    public string address;
    public string areaName;
    public PersonalInformation authorUser;
    public string cityName;
    public int commentCount;
    public string content;
    public int createdAt;
    public int diggCount;
    public double distance;
    public string id;
    public MarkerInformation[] markerMedias;
    public int markerType;
    public int needRecommend;
    public string provinceName;
    public string publishLatitude;
    public string publishLongitude;
    public string title;
    public string userId;
    public int userDigged;
    public int recommendType;
    public int state;
}
/// <summary>
/// Response envelope for a marker list: status code, payload array and message.
/// </summary>
[Serializable]
public class MarkerData{
    public int code;
    public MarkerProperty[] data;
    public string msg;
}
/// <summary>
/// Author profile nested in MarkerProperty.authorUser.
/// </summary>
[Serializable]
public class PersonalInformation{
    public string avatar;
    public string avatarFrame;
    public string background;
    public int blackLevel;
    public string code;
    public string createAt;
    public string email;
    public string id;
    public string mobile;
    public string mobilePrefix;
    public string nickname;
    public string personality;
    public string qrCode;
    public string sex;
    public string udid;
    public string username;
    public string webId;
}
/// <summary>
/// One media entry of a marker, listed in MarkerProperty.markerMedias.
/// </summary>
[Serializable]
public class MarkerInformation{
    public string cover;
    public string createdAt;
    public int duration;
    public string id;
    public string markerId;
    public string mediaKey;
    public string mediaType;
}
/// <summary>
/// Response envelope whose payload holds a single version string.
/// </summary>
[Serializable]
public class Version{
    public int code;
    public VersionData data;
    public string msg;
}
[Serializable]
public class VersionData
{
    public string version;
}
[Serializable]
public class DiggData
{
    public int code;
    public bool data;
    public string msg;
   
}
public class MakerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if more than one instance exists, the last one to wake is the one used.
    /// </summary>
    public static MakerManager Inst = null;
    /// <summary>
    /// The single notice-board object; every path that creates a new board destroys the previous
    /// one first, so at most one is referenced here.
    /// </summary>
    private static GameObject reminder = null;
    /// <summary>
    /// A struct, so changing an entry in Makers means copying it out, editing the copy and storing
    /// it back, as SetDiggMarker does.
    /// </summary>
    public struct MakerInfo
    {
        public MakerType MakerType;
        public GameObject GameObject;
        /// <summary>
        /// Holds the local position as formatted text at registration time; nothing updates it
        /// afterwards.
        /// </summary>
        public string Vector3;
        public MarkerProperty MarkerProperty;
    }

    /// <summary>
    /// Guide entries are removed together by DeleteMarkerGuide, Board entries remove themselves
    /// after a delay, and Normal entries stay until reconciliation or deletion.
    /// </summary>
    public enum MakerType
    {
        Guide = 0,
        Normal = 1,
        Board = 2,
    }
    
    /// <summary>
    /// Static and null until Start runs. Keys are GameObject names, while delete and like code look
    /// entries up by marker id, so those lookups only find objects whose name equals the marker id.
    /// </summary>
    public static Dictionary<string, MakerInfo> Makers;
    /// <summary>
    /// The most recent list from the server; DeleteMakerManager compares Makers against it.
    /// </summary>
    List<MarkerProperty> markerList;
    Ray ray;//声明一条射线
    RaycastHit hit;
    private AudioSource CurrentAudio;
    private bool IsCurrentAudioPlaying;
    /// <summary>
    /// Gate for SetMarkerList; false while a fetch is inside its one-second cool-down.
    /// </summary>
    public bool flag = true;
    private static bool IsOne = false;
    private static bool IsValidate = false;
    private static List<string> TempId = new List<string>();
    /// <summary>
    /// Assigning the singleton in Awake makes Inst usable by other scripts from their Start onward.
    /// </summary>
    void Awake()
    {
        Inst = this;
    }

    /// <summary>
    /// Makers is created here, so any registration or lookup that runs before Start would hit a
    /// null dictionary.
    /// </summary>
    void Start()
    {
        Makers = new Dictionary<string, MakerInfo>();
      
    }

    /// <summary>
    /// Each frame, taps are handled before the audio watcher, so a voice click and its
    /// playback-state check land in the same frame.
    /// </summary>
    void Update()
    {
        if (IsOne)
        {
            twoTimes += Time.deltaTime;
        }
        ClickAllMaker();
        ContorllerAudioIcon();
    }

    //首次加载所有
    public void GetMarkerGuideList(string token)
    {
        MainScriptsObj.DebugMassage("GetMarkerGuideList", "获取引导标记");
        MarkerRequest.Inst.GetMarkerGuideList(token, (List<MarkerProperty> markers) =>
        {
            MainScriptsObj.DebugMassage("GetMarkerGuideList：", "拿到引导数据:" + markers.Count);
            markerList = markers;
            CreateMarkerGuideList(markerList, null);
        });
    }

    //首次加载所有
    public void CreateMarkerGuideList(List<MarkerProperty> markerList, string userId)
    {
        foreach (var marker in markerList)
        {
            MainScriptsObj.DebugMassage("CreateMarkerGuideList", "引导标记以加载");
            StartCoroutine(CreateMarker.Inst.createMarker(marker, userId, (GameObject obj) =>
            {
                StartCoroutine(
                CreatCurrentMaker(obj, new Vector3(10, 2, 10), new Vector2(1, 5), 1,marker, MakerType.Guide));
            }));
        }
        // Runs as soon as the loop has started the coroutines; it does not wait for them to
        // finish.
        SetMaker.Count = 0;
    }

    //删除新手引导标记
    public void DeleteMarkerGuide()
    {
        // Ids are gathered first because DeleteMaker removes from Makers, and removing from a
        // Dictionary while iterating it with foreach throws InvalidOperationException.
        List<string> deleted = new List<string>();
        foreach (var maker in Makers)
        {
            if (maker.Value.MakerType == MakerType.Guide)
            {
                deleted.Add(maker.Value.MarkerProperty.id);
            }
        }
        foreach (var d in deleted)
        {
            DeleteMaker(d);
        }
        deleted.Clear();
    }

    //设置标记
    public void SetMarkerList(string token, string longitude, string latitude, string tag,string userId)
    {
        if (flag)
        {
            flag = false;
            MainScriptsObj.DebugMassage("SetMarkerList:", "初始化");
            GetMarkerList(token, longitude, latitude, tag,userId);
        }
        StartCoroutine(DelayDoAction.DelayToInvokeDo(() =>
        {
            flag = true;
        }, 1f));
    }

    //获取标记
    public void GetMarkerList(string token, string longitude, string latitude, string tag, string userId)
    {
        Debug.Log(longitude + " : " + latitude);
        MarkerRequest.Inst.GetMarkerList(token, longitude, latitude,tag, userId, (List<MarkerProperty> markers) =>
        {
            MainScriptsObj.DebugMassage("GetMarkerList:","before DeleteMakerManager");
            markerList = markers;
            DeleteMakerManager();
            Debug.Log(markerList.Count);
            MainScriptsObj.DebugMassage("GetMarkerList:", "markerList.Count:"+markerList.Count);
            // A null or empty tag is treated as "0", so CreatMakerList always receives a non-null
            // tag from this path.
            if (String.IsNullOrEmpty(tag))
            {
                tag = "0";
            }
            CreatMakerList(markerList, tag, userId);
        });
        Debug.Log("！！！！！！！获取标签列表");
    }

    //实例化所有
    public void CreatMakerList(List<MarkerProperty> markerList, string tag,string userId)
    {
        MainScriptsObj.DebugMassage("MakerManager:","Start CreatMakerList"+markerList.Count+"tag:"+tag);
        if (tag.Equals("0"))
        {
            MainScriptsObj.DebugMassage("MakerManager:","tag :"+tag);
            // Counts markers with needRecommend equal to 0. For example, with 7 markers of which 3
            // have needRecommend 0, count is 3, which is below 5, so the board is shown.
            int count = 0;
            foreach (var m in markerList)
            {
                MainScriptsObj.DebugMassage("MakerManager:", markerList.Count + "拿到实例化数据");
                if (m.needRecommend == 0)
                {
                    count++;
                }
            }
            Debug.Log("count.ToString()"+count.ToString());
            if (count < 5)
            {
                //主动发标动画
                if (reminder != null)
                {
                    Destroy(reminder);
                }
                reminder = Instantiate(Resources.Load<GameObject>("Markers/Flag"));
                reminder.transform.Find("title").GetComponent<VTextInterface>().RenderText = "当前位置没有太多标记哦！\n可以点击右上角小地图或者\n发表标记抢占先机！";
                SetMaker.Inst.SetCurrentPos(reminder, 3);
                // The board is captured in a local so the timed Destroy removes this board and not
                // whatever reminder points to eight seconds later.
                GameObject sign = reminder;
                StartCoroutine(DelayDoAction.DelayToInvokeDo(() =>
                {
                    Destroy(sign);
                }, 8));
                MainScriptsObj.DebugMassage("CreatMakerList", "展示木牌:" + reminder);
            }
            foreach (var marker in markerList)
            {
                StartCoroutine(CreateMarker.Inst.createMarker(marker, userId,(GameObject obj) =>
                {
                    // Markers whose type maps to Flag become temporary Board entries, placed close
                    // to the camera and removed after 8 seconds. All other markers are scattered
                    // at random around the camera and kept.
                    if (CreateMarker.ToEnum(marker) == CreateMarker.MarkerType.Flag)
                    {
                        MainScriptsObj.DebugMassage("MakerManager:"," 标记数量小于5:"+markerList.Count);
                        StartCoroutine(
                            CreatCurrentMaker(obj, new Vector3(4, 2, 4), new Vector2(1, 1.5f), .5f,marker,
                                MakerType.Board, 8));
                    }
                    else
                    {
                        Debug.Log("！！！！！！用户Token一一一："+ (string.IsNullOrEmpty(MainScriptsObj.gpsPos.token) ? "none" : "set"));
                        StartCoroutine(
                            CreatRandomMaker(obj, marker, Camera.main.transform.position,
                                MakerType.Normal));
                    }
                    Debug.Log("实例化标记成功");
                }));
            }
        }
        else if (tag.Equals("1"))
        {
            
            MainScriptsObj.DebugMassage("MakerManager:","tag :"+tag);
            // In this branch the empty-list board has no timer; it stays until the next board
            // replaces it.
            if (markerList.Count > 0)
            {
                foreach (var marker in markerList)
                {
                    MainScriptsObj.DebugMassage("MakerManager:","start foreach tag :"+tag);
                    StartCoroutine(CreateMarker.Inst.createMarker(marker, userId,(GameObject obj) =>
                    {
                        StartCoroutine(
                           CreatRandomMaker(obj, marker, Camera.main.transform.position, MakerType.Normal));
                    }));
                }

                Debug.Log("pelratec_unity我的数据" + markerList.Count + "条");
            }
            else
            {
                if (reminder != null)
                {
                    Destroy(reminder);
                }
                reminder = Instantiate(Resources.Load<GameObject>("Markers/Flag"));
                reminder.transform.Find("title").GetComponent<VTextInterface>().RenderText = "你还没有在这里发过标记噢\n，赶紧发一条吧~!";
                SetMaker.Inst.SetCurrentPos(reminder, 3);
                MainScriptsObj.DebugMassage("CreatMakerList", "展示木牌:" + reminder);
            }
        }
    }

    //创建当前标记
    public IEnumerator CreatCurrentMaker(GameObject markerObject, Vector3 size, Vector2 CamDis, float Dis,MarkerProperty _markerProperty=null, MakerType makerType = MakerType.Normal, float secd = 0)
    {
        yield return StartCoroutine(SetMaker.Inst.SetCurrentPos(markerObject, size, CamDis, Dis));
        MakerInfo makerInfo = new MakerInfo();
        makerInfo.MakerType = makerType;
        makerInfo.GameObject = markerObject;
        makerInfo.Vector3 = markerObject.transform.localPosition.ToString();
        makerInfo.MarkerProperty = _markerProperty;
        if (!Makers.ContainsKey(markerObject.name))
        {
            Makers.Add(markerObject.name, makerInfo);
        }
        else
        {
            Makers[markerObject.name] = makerInfo;
        }

        // For a Board, after secd seconds the entry is removed only if it still points to this
        // object. A newer object registered under the same key therefore survives, while this
        // object is destroyed either way.
        if (makerType == MakerType.Board)
        {
            yield return new WaitForSeconds(secd);
            if (Makers.ContainsKey(_markerProperty.id) && Makers[_markerProperty.id].GameObject == markerObject)
            {
                Makers.Remove(_markerProperty.id);
            }
            Destroy(markerObject);
        }
    }
    //设置当前标记
    public void SetCurrentMarker(MarkerProperty marker, Vector3 size, Vector2 CamDis, float Dis,string userId)
    {
        StartCoroutine(CreateMarker.Inst.createMarker(marker, userId,(GameObject obj) =>
        {
            Debug.Log("发布成功");
            StartCoroutine(CreatCurrentMaker(obj, size, CamDis, Dis, marker, MakerType.Normal));
            Debug.Log("标签位置：" + obj.transform.position);
        }));
    }

    //创建随机标记
    public IEnumerator CreatRandomMaker(GameObject markerObject, MarkerProperty _markerProperty, Vector3 Center, MakerType makerType)
    {
        yield return StartCoroutine(
            SetMaker.Inst.SetPos(markerObject, Center, new Vector3(10, 2, 10), new Vector2(3, 5), 3f));
        MakerInfo makerInfo = new MakerInfo();
        makerInfo.MakerType = makerType;
        makerInfo.GameObject = markerObject;
        makerInfo.Vector3 = markerObject.transform.localPosition.ToString();
        makerInfo.MarkerProperty = _markerProperty;
        if (!Makers.ContainsKey(markerObject.name))
        {
            Makers.Add(markerObject.name, makerInfo);
        }
        else
        {
            Makers[markerObject.name] = makerInfo;
        }
    }

    //删除标记
    public void DeleteMaker(string MakerId = "")
    {
        if (MakerId == "")
        {
            MD5Name[] markers = FindObjectsOfType<MD5Name>();
            foreach (var marker in markers)
            {
                Destroy(marker.gameObject);
            }
            Makers.Clear();
        }
        else
        {
            if (Makers.ContainsKey(MakerId))
            {
                Destroy(Makers[MakerId].GameObject);
                Makers.Remove(MakerId);
            }
        }
    }

    /// <summary>
    /// Keeps each entry whose key is an id in the latest list and deletes every other entry.
    /// Example: Makers {a, b, c} and list {b, d} give IsRunning {b} and IsDeleted {a, c}; d is
    /// created afterwards by CreatMakerList. Deletion is a separate pass so Makers is not changed
    /// while it is being enumerated.
    /// </summary>
    public void DeleteMakerManager()
    {
        Debug.Log("AAA");
        List<string> IsRunning = new List<string>();
        List<string> IsDeleted = new List<string>();
        foreach (var marker in markerList)
        {
            if (Makers.ContainsKey(marker.id))
            {
                IsRunning.Add(marker.id);
            }
        }

        foreach (var m in Makers)
        {
            if (!IsRunning.Contains(m.Key))
            {
                IsDeleted.Add(m.Key);
            }
        }

        foreach (var d in IsDeleted)
        {
            DeleteMaker(d);
        }
        
    }


    /// <summary>
    /// Needs a scene object named ShowHideMaker.
    /// </summary>
    public static void ShowHideMaker(bool on)
    {
        var show = GameObject.Find("ShowHideMaker");
        // Hiding moves every active MD5Name object under the holder and deactivates it.
        // FindObjectsOfType only returns active objects, so markers that are already hidden are
        // skipped.
        if (!on)
        {
            MD5Name[] markers = FindObjectsOfType<MD5Name>();
            foreach (var marker in markers)
            {
                marker.gameObject.transform.SetParent(show.transform);
                marker.gameObject.SetActive(on);
            }
           
        }
        else
        {
            // Showing reactivates the holder's children but leaves them parented under the holder.
            for (int i = 0; i < show.transform.childCount; i++)
            {
                show.transform.GetChild(i).gameObject.SetActive(on);
            }
        }

    }


    /// <summary>
    /// With IsRequest set, a missing token starts login and returns without changing anything. On
    /// server success the count moves by one and userDigged flips before the visuals refresh;
    /// example: diggCount 4 and userDigged 0 become 5 and 1, with the liked icon. Without
    /// IsRequest, only the visuals are redrawn from the current values.
    /// </summary>
    public void DiggOrCancelMarker(MarkerProperty _markerProperty,bool IsRequest)
    {
        if (_markerProperty.userDigged == 0) //点赞
        {
            if (IsRequest)//发送请求
            {
                if (string.IsNullOrEmpty(MainScriptsObj.gpsPos.token))
                {
                    MainScriptsObj.Inst.UnityLogin();
                    return;
                }
                MarkerRequest.Inst.GetDiggMarker(MainScriptsObj.gpsPos.token, _markerProperty.id, (flag) =>
                {
                    if (flag)//点赞成功
                    {
                        ++_markerProperty.diggCount;
                        _markerProperty.userDigged = 1;
                        SetDiggMarker(_markerProperty);
                        MainScriptsObj.DebugMassage(MainScriptsObj.Head + "点赞成功");
                    }
                    else
                    {
                        MainScriptsObj.DebugMassage(MainScriptsObj.Head + "点赞失败");
                    }
                  
                });
            }
            else
            {
                SetDiggMarker(_markerProperty);
            }
 
           
        }
        else//取消赞
        {
            if (IsRequest)
            {
                if (string.IsNullOrEmpty(MainScriptsObj.gpsPos.token))
                {
                    MainScriptsObj.Inst.UnityLogin();
                    return;
                }
                MarkerRequest.Inst.GetCancelDiggMarker(MainScriptsObj.gpsPos.token, _markerProperty.id, (flag) =>
                {
                    if (flag)
                    {
                        --_markerProperty.diggCount;
                        _markerProperty.userDigged = 0;
                        SetDiggMarker(_markerProperty);
                        MainScriptsObj.DebugMassage(MainScriptsObj.Head + "取消点赞成功");
                    }
                    else
                    {
                        MainScriptsObj.DebugMassage(MainScriptsObj.Head + "取消点赞失败");
                    }


                });
            }       
            else
            {
                SetDiggMarker(_markerProperty);
            }
        }
        

      
    }

    /// <summary>
    /// Requires marker.id to be a key in Makers, since the indexer throws KeyNotFoundException
    /// otherwise; it redraws the count and chooses the icon texture from userDigged.
    /// </summary>
    private void SetDiggMarker(MarkerProperty marker)
    {
        GameObject markerObject = Makers[marker.id].GameObject;
        var numObj = CreateMarker.Inst.GetChildToName(markerObject, "diggCount_num");
        var iconObj = CreateMarker.Inst.GetChildToName(markerObject, "diggCount_icon");

        VtextExpands.DiggCount(numObj.GetComponent<VTextInterface>(), marker.diggCount.ToString());

        if (marker.userDigged == 0)
        {
            iconObj.GetComponent<MeshRenderer>().material.mainTexture = Resources.Load<Texture2D>("ICON-like-n");
        }
        else
        {
            iconObj.GetComponent<MeshRenderer>().material.mainTexture = Resources.Load<Texture2D>("ICON-like-pre");
        }

        // The updated property is stored back into the struct entry, so later clicks read the new
        // like state.
        MakerInfo infos = Makers[marker.id];
        infos.MarkerProperty = marker;
        Makers[marker.id] = infos;

    }

    /// <summary>
    /// Click debounce: false for half a second after any tap on a registered marker.
    /// </summary>
    private bool isok = true;

    /// <summary>
    /// Detects the end of a clip in two steps. The flag is raised on the first frame the clip is
    /// seen playing, and only a stop after that calls ClickAudio. Without the flag, a clip that has
    /// not started yet would count as finished.
    /// </summary>
    private void ContorllerAudioIcon()
    {
        if (CurrentAudio != null)
        {
            if (CurrentAudio.isPlaying && !IsCurrentAudioPlaying)
            {
                IsCurrentAudioPlaying = true;
            }
            else if(!CurrentAudio.isPlaying && IsCurrentAudioPlaying)
            {
                ClickAudio();
            }

        }
    }

    /// <summary>
    /// Does nothing when no clip is current; otherwise it stops every voice marker, clears the
    /// current clip and hides the stop button under Main_UI.
    /// </summary>
    public void ClickAudio()
    {
        if (CurrentAudio != null)
        {
            IsCurrentAudioPlaying = false;
            StopAllVoice();
            CurrentAudio = null;
            GameObject.Find("Main_UI").transform.Find("StopAudio").gameObject.SetActive(false);
        }

       
    }

    /// <summary>
    /// For every entry whose marker maps to VoiceTextMarker, stops the AudioSource on its
    /// voiceFrame child and resets the animation on its voiceFramexulei child.
    /// </summary>
    public void StopAllVoice()
    {
        foreach (var marker in Makers)
        {
            if (CreateMarker.ToEnum(marker.Value.MarkerProperty) == CreateMarker.MarkerType.VoiceTextMarker)
            {
                var txObj = CreateMarker.Inst.GetChildToName(marker.Value.GameObject, "voiceFrame");
                var gifObj = CreateMarker.Inst.GetChildToName(marker.Value.GameObject, "voiceFramexulei");

                AudioSource audio = txObj.GetComponent<AudioSource>();
                gifObj.GetComponent<UniGifTexture>().SetGifInit("",false);
                audio.Stop();
            }
         
        }
    }
    /// <summary>
    /// Casts a ray from the camera through the pointer on the frame the primary button goes down.
    /// The hit collider's name then picks the action.
    /// </summary>
    void ClickAllMaker()
    {
        if (Input.GetMouseButtonDown(0))//获得输入按钮，射线发射
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);//摄像机位置发射射线
            if (Physics.Raycast(ray, out hit))
            {
                if (isok && Makers.TryGetValue(hit.collider.transform.parent.gameObject.name, out MakerInfo info))
                {
                    isok = false;
                    // Makers is keyed by the marker root's object name, so the collider hit is
                    // assumed to be a direct child of that root; a hit on anything not registered
                    // in Makers is passed over by the check above.
                    if (hit.collider.gameObject.name == "minutePage" ||
                        hit.collider.gameObject.name == "minutePage1" ||
                        hit.collider.gameObject.name == "content" ||
                        hit.collider.gameObject.name == "picture_a" ||
                        hit.collider.gameObject.name == "picture_v")
                    {
                        // Detail parts send the whole marker property, serialized as JSON, to the
                        // detail dialog.
                        string _markerInfoDetail = JsonUtility.ToJson(info.MarkerProperty);
                        MainScriptsObj.Inst.UnityPreviewMarkerDetailDialogs(_markerInfoDetail);
                    }else if (hit.collider.gameObject.name == "diggCount_icon")
                    {
                        var marker = info.MarkerProperty;
                        DiggOrCancelMarker(marker,true);
                    }else if (hit.collider.gameObject.name == "voiceFrame")
                    {
                        // All voices are stopped first, while CurrentAudio still holds the
                        // previous source. A different source then starts with its animations and
                        // the stop button; the same source stops instead, so clicking a playing
                        // marker toggles it off.
                        IsCurrentAudioPlaying = false;
                        StopAllVoice();
                        if (CurrentAudio != hit.collider.GetComponent<AudioSource>())
                        {
                            var gifObj = CreateMarker.Inst.GetChildToName(info.GameObject, "voiceFramexulei");
                            gifObj.GetComponent<UniGifTexture>().SetGifInit("",true);
                            GameObject.Find("Main_UI").transform.Find("StopAudio").gameObject.SetActive(true);
                            GameObject.Find("Main_UI").transform.Find("StopAudio").Find("StopAudioIco").GetComponent<UniGifTexture>().SetGifInit("", true);
                            hit.collider.GetComponent<AudioSource>().Play();
                            CurrentAudio = hit.collider.GetComponent<AudioSource>();
                        }
                        else
                        {
                            ClickAudio();
                            CurrentAudio = null;
                        }
                       
                    }
                        
                    // Runs for any hit on a registered marker, even a collider name that matched
                    // no action, so every such tap starts the half-second lock.
                    StartCoroutine(DelayDoAction.DelayToInvokeDo(() =>
                    {
                        isok = true;
                        Debug.Log("点击延迟");
                    }, 0.5f));
                }
            }

        }
    }




    /// <summary>
    /// 取消摄像机跟随
    /// </summary>
    /// <param name="markerObject"></param>
    public void SetOrDeleteToCamera(GameObject markerObject)
    {
        if (markerObject != null)
        {
            markerObject.GetComponent<CybevikRetate>().open = false;
        }
    }

    /// <summary>
    /// Debug buttons, drawn only when ConstantValue.simulate is set. Refresh runs SetMarkerList
    /// with fixed test coordinates and the tag chosen by Set0 or Set1. ins takes the first
    /// registered marker, serializes it, and passes it to delete and then to publish.
    /// </summary>
    private void OnGUI()
    {
        if (ConstantValue.simulate)
        {
            if (GUI.Button(new Rect(200, 0, 150, 150), "刷新"))
            {
                Debug.Log(simulateTag);
                GC.Collect();
                SetMarkerList("YOUR_TEST_TOKEN",
                "114.2168277995", "22.723655599", simulateTag, "2ffe5b3172a34571b5aa17d60e9bfba7");
                Debug.Log(string.IsNullOrEmpty(MainScriptsObj.gpsPos.token) ? "token: none" : "token: set");
            }

            if (GUI.Button(new Rect(400, 0, 150, 150), "Set0"))
            {
                simulateTag = "0";
            }

            if (GUI.Button(new Rect(600, 0, 150, 150), "Set1"))
            {
                simulateTag = "1";
            }

            if (GUI.Button(new Rect(200, 200, 150, 150), "ins"))
            {
                MarkerProperty s=null;
                foreach (var Makerinfo in Makers.Values)
                {
                    s = Makerinfo.MarkerProperty;
                    break;
                }
                Debug.Log("生成标记");
                string myMarkerProperty = JsonUtility.ToJson(s);
                MainScriptsObj.Inst.deleteMarkerUnity(myMarkerProperty);
                MainScriptsObj.Inst.publishMarkerUnity(myMarkerProperty, s.userId);
            }
        }
    }
    /// <summary>
    /// Tag used by the debug refresh button; starts as "0", the nearby mode.
    /// </summary>
    private string simulateTag = "0";
    private float oneTimes = 0;
    private float twoTimes = 0;
}
