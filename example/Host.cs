// The start's host part: builds the scene that the scripts expect (scenes are not written), runs
// frames, and carries out the activity's messages and the user's input, one command a line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using GoogleARCore;
using GoogleARCoreInternal;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Program calls this before Build, so these statics are already set when the scene's scripts
    /// start. A null or empty dataPath leaves persistentDataPath unchanged. A null or empty
    /// arcoreStatus means SupportedInstalled; any other value must spell an ApkAvailabilityStatus
    /// member exactly, or Enum.Parse throws ArgumentException.
    /// </summary>
    public static void Configure(string server, string arcoreStatus, string dataPath, bool simulate)
    {
        if (!string.IsNullOrEmpty(dataPath))
        {
            Application.persistentDataPath = dataPath;
        }
        ConstantValue.ServerAddress_Test = server;
        ConstantValue.simulate = simulate;
        Session.availability = string.IsNullOrEmpty(arcoreStatus) ? ApkAvailabilityStatus.SupportedInstalled : Enum.Parse<ApkAvailabilityStatus>(arcoreStatus);
    }

    /// <summary>The scene, then its first frame; the shooting UI stays hidden until shooting mode.</summary>
    public static void Build()
    {
        PlayerLoop.Reset();
        new GameObject("MainCamera").AddComponent<Camera>();
        GameObject arCamera = new GameObject("ARCamera");
        arCamera.AddComponent<LatLong>();
        new GameObject("ShowHideMaker");
        // StopAudioIco gets the VoiceAnimation GIF and a MeshRenderer, because UniGifTexture puts
        // its frames only on its own object's Renderer and shows nothing without one. Only
        // StopAudio, the icon's parent, is deactivated.
        GameObject stopAudio = Child(new GameObject("Main_UI"), "StopAudio");
        GameObject stopAudioIco = Child(stopAudio, "StopAudioIco");
        stopAudioIco.AddComponent<UniGifTexture>().gifTextAsset = Resources.Load<TextAsset>("VoiceAnimation");
        stopAudioIco.AddComponent<MeshRenderer>();
        stopAudio.SetActive(false);
        // Each field is filled by hand and each child is named, so that Find reaches them as paths
        // from the root, e.g. Pelratec_View/Back.
        Pelratec_View view = new GameObject("Pelratec_View").AddComponent<Pelratec_View>();
        view.Back = Child(view.gameObject, "Back").AddComponent<Button>();
        view.Btn_Camera = Child(view.gameObject, "Btn_Camera").AddComponent<Button>();
        view.Btn_Camera.gameObject.AddComponent<ShootClick_Tool>();
        view.Btn_Camera.gameObject.AddComponent<Animator>();
        view.Photo = Child(view.gameObject, "Photo").AddComponent<Button>();
        view.Photo.gameObject.AddComponent<Image>();
        view.Reversal = Child(view.gameObject, "Reversal").AddComponent<Button>();
        view.Reversal.gameObject.AddComponent<Image>();
        view.Loading = Child(view.gameObject, "Loading");
        view.Loading.AddComponent<Image>();
        view.image_ = Child(view.gameObject, "image_").AddComponent<Image>();
        view.image_.gameObject.SetActive(false);
        // Back, Reversal and Photo call MainScriptsObj methods directly; Btn_Camera gets no
        // onClick listener here.
        MainScriptsObj main = Script<MainScriptsObj>();
        view.Back.onClick.AddListener(main.UnityRestoreSpaceMode);
        view.Reversal.onClick.AddListener(main.ReversalCamera);
        view.Photo.onClick.AddListener(main.UnityPreviewPhotoAlbum);
        Script<MakerManager>();
        Script<CreateMarker>();
        Script<CapturePhoto>();
        Script<LoadScenes>();
        Script<Pelratec_Contorller>();
        Script<PELRATEC_RecordVideo>();
        Script<TouchControl>();
        Script<SetCamera>().ARCamera = arCamera;
        Script<GUIQ>();
        // The session's Awake hands it to ARCoreAndroidLifecycleManager, which is where Dump reads
        // the session camera from.
        new GameObject("ARCore Device").AddComponent<ARCoreSession>();
        PlayerLoop.RunFrame();
        // Loading and image_ are not in this list: Loading stays active, and image_ was hidden
        // above.
        foreach (Button part in new[] { view.Back, view.Btn_Camera, view.Photo, view.Reversal })
        {
            part.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Parents the new object under parent, so PathOf and Find see it as parent/name.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// The object is named exactly after the script type, so a command such as send MainScriptsObj
    /// ReversalCamera finds it by that name.
    /// </summary>
    static T Script<T>() where T : MonoBehaviour
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    /// <summary>Carries out one command, then runs a frame; false on quit.</summary>
    public static bool Execute(string line)
    {
        // A blank or all-space line gives no words and returns true without running a frame.
        List<string> words = Split(line);
        if (words.Count == 0)
        {
            return true;
        }
        // A missing argument, e.g. "send Obj" with no method, makes words[2] throw
        // ArgumentOutOfRangeException. That error, like any parse or lookup failure, is caught
        // below, printed, and the frame still runs.
        try
        {
            switch (words[0])
            {
                case "quit":
                    // Returns before any frame runs; the false return ends Program's read loop.
                    return false;
                case "send":
                    Send(words[1], words[2], words.Skip(3).ToArray());
                    break;
                case "click":
                    Click(words.Skip(1).ToArray());
                    break;
                case "press":
                    PlayerLoop.Press(Find(words[1]));
                    break;
                case "release":
                    PlayerLoop.Release(Find(words[1]));
                    break;
                case "pinch":
                    Pinch(Number(words[1]), Number(words[2]));
                    break;
                case "gps":
                    Input.location.fix = new LocationInfo { latitude = Number(words[1]), longitude = Number(words[2]) };
                    break;
                case "orientation":
                    Input.deviceOrientation = Enum.Parse<DeviceOrientation>(words[1]);
                    break;
                case "wait":
                    Wait(Number(words[1]));
                    // Returns at once because Wait has already run its own frames, so no extra
                    // frame follows.
                    return true;
                case "dump":
                    Console.Write(Dump());
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    // An unknown command runs no frame, unlike a known command that failed.
                    return true;
            }
        }
        catch (Exception e)
        {
            // MethodInfo.Invoke in Send wraps a script's exception in TargetInvocationException,
            // so the inner message is the one shown.
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
        PlayerLoop.RunFrame();
        return true;
    }

    /// <summary>Words split at spaces; a JSON argument stays whole.</summary>
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        for (int i = 0; i < line.Length; i++)
        {
            if (char.IsWhiteSpace(line[i]))
            {
                continue;
            }
            // depth counts the { and [ still open, and quoted is true inside a JSON string. A word
            // ends at whitespace only when depth is not positive and quoted is false.
            int start = i, depth = 0;
            bool quoted = false;
            for (; i < line.Length && (depth > 0 || quoted || !char.IsWhiteSpace(line[i])); i++)
            {
                char c = line[i];
                if (quoted)
                {
                    // Inside a string, a backslash also skips the next character, so \" does not
                    // end the string; an unescaped quote does.
                    i += c == '\\' ? 1 : 0;
                    quoted = c != '"';
                }
                else
                {
                    // A quote opens a string only inside braces or brackets. So {"a b":1} stays
                    // one word, while "a b" outside JSON splits into the two words "a and b".
                    quoted = c == '"' && depth > 0;
                    depth += c == '{' || c == '[' ? 1 : c == '}' || c == ']' ? -1 : 0;
                }
            }
            // A backslash as the last character pushes i one past line.Length; Math.Min keeps
            // Substring in range. An unclosed { runs the word to the end of the line.
            words.Add(line.Substring(start, Math.Min(i, line.Length) - start));
        }
        return words;
    }

    /// <summary>
    /// Parses with the invariant culture, so 1.5 always uses a dot. Bad text throws
    /// FormatException, which Execute prints.
    /// </summary>
    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>The activity's message: the method of that name on the object's scripts.</summary>
    static void Send(string objectName, string method, string[] args)
    {
        GameObject target = GameObject.Find(objectName) ?? throw new ArgumentException("no object " + objectName);
        // Scripts are tried in component order, and the first one with a usable method is the only
        // one called.
        foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>())
        {
            MethodInfo[] named = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == method).ToArray();
            // An overload with exactly one parameter per word wins. Failing that, a one-parameter
            // method gets all the words joined by spaces, so send Obj SetText hello world calls
            // SetText("hello world"). With no words, such a method receives an empty string.
            MethodInfo found = named.FirstOrDefault(m => m.GetParameters().Length == args.Length) ?? named.FirstOrDefault(m => m.GetParameters().Length == 1);
            if (found != null)
            {
                string[] given = found.GetParameters().Length == args.Length ? args : new[] { string.Join(" ", args) };
                // Each word is converted to its parameter's type with Convert.ChangeType under the
                // invariant culture. A type Convert cannot produce throws, and Execute prints the
                // error.
                found.Invoke(script, found.GetParameters().Select((p, i) => Convert.ChangeType(given[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
                return;
            }
        }
        throw new ArgumentException("no method " + method + " on " + objectName);
    }

    /// <summary>A tap at screen pixels (from the top left), or at an object: the camera turns to it first.</summary>
    static void Click(string[] target)
    {
        if (target.Length == 2)
        {
            // The y given counts from the top, while Screen y counts up from the bottom, so it is
            // flipped: on a 1080-high screen, click 100 200 taps (100, 880).
            Input.Click(new Vector3(Number(target[0]), Screen.height - Number(target[1]), 0));
            return;
        }
        // With one word, the main camera first turns toward the found object's position, and the
        // tap then goes to the screen centre.
        Camera.main.transform.LookAt(Find(target[0]).transform.position);
        Input.Click(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
    }

    /// <summary>Two fingers moving from one distance apart to the other over half a second.</summary>
    static void Pinch(float from, float to)
    {
        // Steps 0 to 30 make 31 frames: the first uses Began and the rest use Moved. The gap grows
        // linearly, so pinch 100 400 gives 100, 110, … 400 pixels. Both touches sit on the middle
        // row, placed evenly about the centre x.
        for (int step = 0; step <= 30; step++)
        {
            float apart = from + (to - from) * step / 30;
            TouchPhase phase = step == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Input.touches.Clear();
            Input.touches.Add(new Touch { position = new Vector2((Screen.width - apart) / 2, Screen.height / 2f), phase = phase });
            Input.touches.Add(new Touch { position = new Vector2((Screen.width + apart) / 2, Screen.height / 2f), phase = phase });
            PlayerLoop.RunFrame();
        }
        // No Ended phase is sent; the touches are simply removed after the last frame.
        Input.touches.Clear();
    }

    /// <summary>Runs frames for that long, at the pace of real time so that replies arrive.</summary>
    public static void Wait(float seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // Frames are counted at 60 a second, so wait 0.5 runs 30 frames. A partial frame is
        // dropped: 0.51 gives 30.6, which still runs 30. Zero or less runs none.
        for (int frame = 1; frame <= seconds * 60; frame++)
        {
            PlayerLoop.RunFrame();
            // Frame k is due k*1000/60 ms after the start, and the thread sleeps only what
            // remains. Example: frame 3 is due at 50 ms; if 40 ms have passed, it sleeps 10. A
            // late frame sleeps 0.
            Thread.Sleep(Math.Max(0, frame * 1000 / 60 - (int)clock.ElapsedMilliseconds));
        }
    }

    /// <summary>An object by path from a root, or else the first active object of that name.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        // A root with the exact first name is preferred; GameObject.Find is only the fallback.
        GameObject found = PlayerLoop.roots.FirstOrDefault(g => g.name == parts[0]) ?? GameObject.Find(parts[0]);
        foreach (string part in parts.Skip(1))
        {
            // Each later part is looked up as a child via transform.Find. Once a step is missing,
            // the rest stay null, and the method ends in ArgumentException.
            found = found?.transform.Find(part)?.gameObject;
        }
        return found ?? throw new ArgumentException("no object " + path);
    }

    /// <summary>The active scene: each object's path and position, its text, texture, sprite and sound.</summary>
    public static string Dump()
    {
        StringBuilder text = new StringBuilder();
        foreach (GameObject obj in PlayerLoop.All(false))
        {
            // Each object gets one line: its path, its world position, then only the attributes
            // that apply. Newlines in the text become \n so that the line stays whole.
            text.Append(PathOf(obj.transform)).Append(' ').Append(obj.transform.position);
            VTextInterface vText = obj.GetComponent<VTextInterface>();
            Texture texture = obj.GetComponent<Renderer>()?.material.mainTexture;
            Image image = obj.GetComponent<Image>();
            AudioSource audio = obj.GetComponent<AudioSource>();
            text.Append(vText == null ? "" : " text=\"" + vText.RenderText?.Replace("\n", "\\n") + "\"");
            text.Append(texture == null ? "" : " texture=" + Describe(texture));
            text.Append(image?.sprite == null ? "" : " sprite=" + Describe(image.sprite.texture));
            // fill is listed only when it is not exactly 1, with two decimals, e.g. fill=0.35.
            text.Append(image == null || image.fillAmount == 1 ? "" : " fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            text.Append(audio?.clip == null ? "" : " clip=" + audio.clip.length.ToString("0.0", CultureInfo.InvariantCulture) + "s");
            // AppendLine always ends the object's line, adding " playing" only while the source
            // plays.
            text.AppendLine(audio != null && audio.isPlaying ? " playing" : "");
        }
        // A null Makers prints no maker lines.
        foreach (KeyValuePair<string, MakerManager.MakerInfo> maker in MakerManager.Makers ?? new Dictionary<string, MakerManager.MakerInfo>())
        {
            text.AppendLine("maker " + maker.Key + " " + maker.Value.MakerType);
        }
        text.AppendLine("gui: " + string.Join(", ", GUI.drawn));
        // SessionComponent stays null until the ARCore session's Awake has run; then this line
        // shows nothing after the colon.
        text.AppendLine("session camera: " + ARCoreAndroidLifecycleManager.Instance.SessionComponent?.DeviceCameraDirection);
        return text.ToString();
    }

    /// <summary>
    /// Recurses up to the root, e.g. Main_UI/StopAudio/StopAudioIco.
    /// </summary>
    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>
    /// The name, if any, then the size, e.g. "gif frame 0 64x64", or just "64x64" for an unnamed
    /// texture.
    /// </summary>
    static string Describe(Texture texture)
    {
        return (string.IsNullOrEmpty(texture.name) ? "" : texture.name + " ") + texture.width + "x" + texture.height;
    }
}
