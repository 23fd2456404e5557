// Small working replacement for the GIF-texture plug-in: decodes an animated GIF with StbImageSharp
// and shows its frames, at their delays, on its object's renderer.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using UnityEngine;

public class UniGifTexture : MonoBehaviour
{
    public TextAsset gifTextAsset;
    public List<byte> TextAssetBytes;
    public bool pauseAnimation;
    readonly List<(Texture2D texture, float delay)> frames = new List<(Texture2D, float)>();
    int index;
    float nextFrameTime;
    bool loop;

    /// <summary>Decodes TextAssetBytes, else gifTextAsset's bytes, and shows the first frame.</summary>
    public void SetGif(string gifName, bool loop)
    {
        Stop();
        byte[] bytes = TextAssetBytes?.ToArray() ?? gifTextAsset?.bytes;
        if (bytes == null || bytes.Length == 0)
        {
            return;
        }
        this.loop = loop;
        try
        {
            foreach (AnimatedFrameResult frame in ImageResult.AnimatedGifFramesFromStream(new MemoryStream(bytes), ColorComponents.RedGreenBlueAlpha))
            {
                Texture2D texture = Texture2D.FromRgba(frame.Data, frame.Width, frame.Height);
                texture.name = "gif frame " + frames.Count;
                frames.Add((texture, frame.DelayInMs > 0 ? frame.DelayInMs / 1000f : 0.1f));
            }
        }
        catch (Exception e)
        {
            Debug.Log("gif " + gifName + ": " + e.Message);
            frames.Clear();
            return;
        }
        Show(0);
    }

    public void Stop()
    {
        frames.Clear();
        index = 0;
    }

    void Update()
    {
        if (frames.Count > 0 && !pauseAnimation && Time.Reached(nextFrameTime) && (loop || index < frames.Count - 1))
        {
            Show((index + 1) % frames.Count);
        }
    }

    void Show(int frame)
    {
        index = frame;
        nextFrameTime = Time.time + frames[frame].delay;
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.material.mainTexture = frames[frame].texture;
        }
    }
}
