/*
 * Turns one marker record into a scene object. createMarker either reuses the object kept in
 * MakerManager.Makers under the record's id, or loads the prefab named after its MarkerType and
 * places it under ShowHideMaker. It then fills the author, like state, text and type-specific
 * media into children found by name. Image, gif, audio and avatar data arrive through FileDownload
 * callbacks that may finish after the coroutine ends. After one end-of-frame wait, the object is
 * renamed to the id and passed to the callback; Flag markers skip all filling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class CreateMarker : MonoBehaviour
{
    /// <summary>
    /// Values run from 1 to 5, and each name must match a prefab under Resources/Markers, because
    /// createMarker loads the prefab by the member's name.
    /// </summary>
    public enum MarkerType 
    {
        TextMarker =1,        //文字
        PictureMarker,        //图片
        VoiceTextMarker,       //语音
        VideoMarker,         //视频
        Flag         //集体广告
    }
    public MarkerType markerType;
    public static CreateMarker Inst;
    private void Awake()
    {
        Inst = this;
    }
    
    /// <summary>
    /// 把字符串转换成枚举
    /// </summary>
    /// <param name="_MarkerProperty"></param>
    /// <returns></returns>
    public static MarkerType ToEnum(MarkerProperty _MarkerProperty)
    {
        // Goes through the member name: Enum.GetName finds the name for the record's value and
        // Enum.Parse turns it back, so a value naming no member gives a null name and Parse
        // throws.
        string strType = Enum.GetName(typeof(MarkerType), _MarkerProperty.markerType);
        return (MarkerType) Enum.Parse(typeof(MarkerType),strType);
    }


    /// <summary>
    /// Looks only at direct children, not deeper ones, and returns the first with exactly this
    /// name, or null. Callers below use the result without a check, so each name they ask for must
    /// exist directly under the marker root.
    /// </summary>
    public GameObject GetChildToName(GameObject obj, string name)
    {
        GameObject gameObjectA = null;
        foreach (Transform gameObjectT in obj.transform)
        {
            if (gameObjectT.name == name)
            {
                gameObjectA = gameObjectT.gameObject; 
                break;
            }
        }
        return gameObjectA;
    }

    /// <summary>
    /// 测试
    /// </summary>
    /// <param name="property"></param>
    /// <param name="userId"></param>
    /// <param name="act"></param>
    /// <returns></returns>
    public IEnumerator createMarker(MarkerProperty property, string userId, Action<GameObject> act)
    {
        // The id is both the key into MakerManager.Makers and the name the object gets at the end.
        string name = property.id;
        MarkerType markerType = ToEnum(property);
        // GameObject.Find only finds active objects, so ShowHideMaker has to be active whenever a
        // new prefab is instantiated.
        GameObject ShowHideMakerOb = GameObject.Find("ShowHideMaker");
        Debug.Log(markerType.ToString());
        GameObject gameObject = null;
    
        // A reused object keeps every texture, active state and text set on it before, except what
        // the steps below set again.
        if (MakerManager.Makers.ContainsKey(name))
        {
            gameObject = MakerManager.Makers[name].GameObject;
        }
        else {
            // 加载标记资源并复制进场景
            ResourceRequest request = Resources.LoadAsync<GameObject>("Markers/" + markerType.ToString()); //加载预制件
            // Yielding the ResourceRequest resumes the coroutine once the asynchronous load has
            // finished.
            yield return request;
            gameObject = Instantiate(request.asset, ShowHideMakerOb.transform) as GameObject;
        }  
        // Parks the object at (99999, 99999, 99999), far outside the view; nothing in this method
        // moves it back.
        gameObject.transform.position = Vector3.one*99999;
        // Flag markers get no author, text or media; they are only renamed and handed on.
        if (markerType != MarkerType.Flag)
        {
            string Ava= property.authorUser.avatar;                   //头像
            string Name= property.authorUser.nickname;                //昵称
            string AvaFraUel= property.authorUser.avatarFrame;         //头像框
            GameObject avater_Plane=GetChildToName(gameObject, "Head");
            GameObject userName= GetChildToName(gameObject, "userName");
            GameObject Avatar= GetChildToName(gameObject, "avatar");
            GameObject diggCount_num = GetChildToName(gameObject, "diggCount_num");          //动态点赞
            GameObject diggCount_icon = GetChildToName(gameObject, "diggCount_icon");
            GameObject minute = GetChildToName(gameObject, "minutePage");                    //加时间用的
            GameObject content = GetChildToName(gameObject, "content");
            GameObject touBG= GetChildToName(gameObject, "avataguan");
            //测试添加转发
            if (!String.IsNullOrEmpty(MainScriptsObj.gpsPos.token))
            {
                // Reached only when a token is present; without one, the icon from the prefab or
                // from an earlier fill stays. userDigged equal to 1 picks the liked icon, and any
                // other value picks the plain one.
                if (property.userDigged == 1)
                {
                 // Renderer.material gives this renderer its own copy of the material, so the new
                 // texture does not spread to other markers built from the same prefab.
                 diggCount_icon.GetComponent<MeshRenderer>().material.mainTexture =  Resources.Load<Texture2D>("ICON-like-pre");
                  Debug.Log("已点赞！！！！！");
                }
                else
                {
                 diggCount_icon.GetComponent<MeshRenderer>().material.mainTexture =  Resources.Load<Texture2D>("ICON-like-n");
                    Debug.Log("未点赞！！！！！");
                }
            }


            //渲染背景
            bool IsBg = false;
            // When the author is the current user, IsBg swaps in the My_Bg_ backgrounds in the
            // branches below.
            if (property.userId == userId)
            {
                IsBg = true;
            }
            // ================== 是否有转发
            if (property.recommendType == 2)
            {
                // Shown only for recommendType 2; the else hides it, so a reused object is reset
                // either way.
                touBG.SetActive(true);
            }
            else
            {
                touBG.SetActive(false);
            }
            //--------------
            ////渲染文本
            VTextInterface Title = content.GetComponent<VTextInterface>();    
            Debug.Log("获取内容："+property.content);
            VtextExpands.SetTitleText(Title, property.content, "");
            VtextExpands.DiggCount(diggCount_num.GetComponent<VTextInterface>(), property.diggCount.ToString());
            // Avatar and nickname are set only when both are non-empty; the avatar is asked for at
            // width 150, which FileDownload appends to the URL.
            if (!String.IsNullOrEmpty(Ava) && !String.IsNullOrEmpty(Name))
            {
                FileDownload.Inst.GetTexture(Ava, 150, null, delegate (Texture2D avaterTexture)
                {
                    avater_Plane.GetComponent<Renderer>().material.mainTexture=avaterTexture;
                });
                
                //名字过长隐藏
                if (property.authorUser.nickname.Length > 6)
                {
                    // Names longer than six characters are cut: an eight-character name becomes
                    // its first six characters plus three dots.
                    userName.GetComponent<VTextInterface>().RenderText = property.authorUser.nickname.Substring(0, 6)+"...";
                }
                else
                {
                    userName.GetComponent<VTextInterface>().RenderText = property.authorUser.nickname;
                }

            }

            //渲染纯文字
            if (markerType == MarkerType.TextMarker)
            {
                Debug.Log("进入文字！！！！！！！！！！！！！！！！！！！！！！！");
                if (IsBg)
                {
                    GameObject Bg = GetChildToName(gameObject, "Bg");
                    Texture2D myBg = Resources.Load<Texture2D>("My_Bg_T");
                    Bg.GetComponent<Renderer>().material.mainTexture = myBg;
                }
             
            }
                
            // Only the first media entry is used, and all media handling is skipped when the list
            // is empty.
            if (property.markerMedias.Length > 0)
            {
                string cover = property.markerMedias[0].cover;
                string mediaKey = property.markerMedias[0].mediaKey;
                var mediaType = property.markerMedias[0].mediaType;
                switch (markerType)
                {
                    case MarkerType.PictureMarker:

                        GameObject pictureFrame_Plane_V = GetChildToName(gameObject, "picture_v");
                        GameObject pictureFrame_Plane_A = GetChildToName(gameObject, "picture_a");
                        // Joining two nulls or two empty strings gives an empty string, so the
                        // text background hides only when both title and content are missing.
                        if (String.IsNullOrEmpty(property.content + property.title))
                        {
                            GameObject Text_bg= GetChildToName(gameObject, "Text_bg");
                            Text_bg.SetActive(false);
                        }
                        
                        // A gif is fetched as raw bytes and played on picture_a; the break leaves
                        // the switch so the still-image path below is not run.
                        if (mediaType == "gif")
                        {
                            FileDownload.Inst.GetGif(mediaKey, delegate (List<byte> file)
                            {
                                //Texture gif设置 
                                MainScriptsObj.DebugMassage("gif:" + mediaKey);
                                pictureFrame_Plane_A.SetActive(true);
                                UniGifExpands.SetGifInit(pictureFrame_Plane_A.GetComponent<UniGifTexture>(), property.id, true, file);
                            });
                            break;
                        }

                        // A scale width of 0 fetches the full image. Width below height picks the
                        // portrait plane: 720×1280 goes to picture_v, while 1000×1000 or 1280×720
                        // goes to picture_a.
                        FileDownload.Inst.GetTexture(mediaKey, 0, null, delegate (Texture2D texture)
                              {
                                  //Texture2D类型的动态图片
                                  if (texture.width < texture.height)
                                  {
                                      MainScriptsObj.DebugMassage("createMarker:", "竖屏图片!!!!");

                                      pictureFrame_Plane_V.SetActive(true);
                                      pictureFrame_Plane_V.GetComponent<MeshRenderer>().material.mainTexture = texture;

                                      if (IsBg)
                                      {
                                          // The background is the plane's first child, so the
                                          // prefab must keep it at index 0.
                                          GameObject Bg = pictureFrame_Plane_V.transform.GetChild(0).gameObject;
                                          Texture2D myBg = Resources.Load<Texture2D>("My_Bg_V");
                                          Bg.GetComponent<Renderer>().material.mainTexture = myBg;
                                      }

                                  }
                                  else
                                  {
                                      MainScriptsObj.DebugMassage("createMarker:", "横屏图片!!!!");
                                      pictureFrame_Plane_A.SetActive(true);
                                      pictureFrame_Plane_A.GetComponent<MeshRenderer>().material.mainTexture = texture;

                                      if (IsBg)
                                      {
                                          GameObject Bg = pictureFrame_Plane_A.transform.GetChild(0).gameObject;
                                          Texture2D myBg = Resources.Load<Texture2D>("My_Bg_A");
                                          Bg.GetComponent<Renderer>().material.mainTexture = myBg;
                                      }
                                  }
                              });
                              break;
                
                    case MarkerType.VoiceTextMarker:
                        // Without title or content the minutePage layout is shown, otherwise
                        // minutePage1; each has its own background for the author's own markers.
                        if (String.IsNullOrEmpty(property.title + property.content))
                        {
                            GameObject minute1 = GetChildToName(gameObject, "minutePage");
                            minute1.SetActive(true);


                            if (IsBg)
                            {
                                GameObject Bg = minute1.transform.GetChild(0).gameObject;
                                Texture2D myBg = Resources.Load<Texture2D>("My_Bg_Voice");
                                Bg.GetComponent<Renderer>().material.mainTexture = myBg;
                            }

                         
                        }
                        else
                        {
                            GameObject minute1 = GetChildToName(gameObject, "minutePage1");
                            minute1.SetActive(true);
                            if (IsBg)
                            {
                                GameObject Bg = minute1.transform.GetChild(0).gameObject;
                                Texture2D myBg = Resources.Load<Texture2D>("My_Bg_TVoice");
                                Bg.GetComponent<Renderer>().material.mainTexture = myBg;

                            }
                        }
                        // Shown as the number of seconds followed by a double quote mark, so 15
                        // seconds reads as 15 and the mark.
                        int duration = property.markerMedias[0].duration;//音频秒数
                        GameObject voiceFrame_Plane = GetChildToName(gameObject, "voiceFrame");
                        GameObject voiceFrame_num = GetChildToName(gameObject, "voiceFrame_num");
                        GameObject _voiceFramexulei = GetChildToName(gameObject, "voiceFramexulei");
                        VtextExpands.TimeCount(voiceFrame_num.GetComponent<VTextInterface>(), duration + "\"");
                        Debug.Log(duration + "音频秒数");

                        //加载图片的
                        if (!String.IsNullOrEmpty(cover))
                        {
                            // The cover is asked for at width 720; with no cover the frame keeps
                            // its current texture.
                            FileDownload.Inst.GetTexture(cover, 720, null, delegate (Texture2D avaterFrameTexture)
                            {
                                voiceFrame_Plane.GetComponent<MeshRenderer>().material.mainTexture = avaterFrameTexture;
                            });
                        }
                        //加载音频
                        if (mediaType.ToLower().Contains("wav"))
                        {
                            // The check ignores case and looks for the text anywhere, so WAV or
                            // audio/wav both match; any other type leaves the AudioSource clip
                            // unchanged.
                            FileDownload.Inst.GetVoice(mediaKey, AudioType.WAV, null, delegate (AudioClip audio)
                            {
                                voiceFrame_Plane.GetComponent<AudioSource>().clip = audio;
                            });
                        }
                        UniGifExpands.SetGifInit(_voiceFramexulei.GetComponent<UniGifTexture>(), "", false, null);
                        
                        break;
                    
                    case MarkerType.VideoMarker:
                        GameObject videoFrame_Plane_V = GetChildToName(gameObject, "picture_v");
                        GameObject videoFrame_Plane_A = GetChildToName(gameObject, "picture_a");
                        // Video markers only show the cover image here, using the same portrait or
                        // landscape rule as pictures. An empty cover makes GetTexture log and
                        // return, so neither plane is shown.
                        FileDownload.Inst.GetTexture(cover, 0, null, delegate (Texture2D texture)
                        {
                            //Texture2D类型的动态图片
                            if (texture.width < texture.height)
                            {
                                MainScriptsObj.DebugMassage("createMarker:", "竖屏视频!!!!");

                                videoFrame_Plane_V.SetActive(true);
                                videoFrame_Plane_V.GetComponent<MeshRenderer>().material.mainTexture = texture;

                                if (IsBg)
                                {
                                    GameObject Bg = videoFrame_Plane_V.transform.GetChild(0).gameObject;
                                    Texture2D myBg = Resources.Load<Texture2D>("My_Bg_V");
                                    Bg.GetComponent<Renderer>().material.mainTexture = myBg;
                                }
                            }
                            else
                            {
                                MainScriptsObj.DebugMassage("createMarker:", "横屏视频!!!!");
                                videoFrame_Plane_A.SetActive(true);
                                videoFrame_Plane_A.GetComponent<MeshRenderer>().material.mainTexture = texture;

                                if (IsBg)
                                {
                                    GameObject Bg = videoFrame_Plane_A.transform.GetChild(0).gameObject;
                                    Texture2D myBg = Resources.Load<Texture2D>("My_Bg_A");
                                    Bg.GetComponent<Renderer>().material.mainTexture = myBg;
                                }
                            }
                        });
                        break;
                    default:
                        break;
                }
            }
        }

        // This wait does not cover the downloads started above; their callbacks can run after act,
        // so the receiver may get the object before its images or audio arrive.
        yield return new WaitForEndOfFrame();

        if (gameObject != null)
        {
            // Naming it after the id keeps a newly loaded object's name in step with its key.
            gameObject.name = property.id; // 调整物体名字
            act?.Invoke(gameObject);
        }
    }
}
