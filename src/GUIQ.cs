using UnityEngine;

/// <summary>
/// Debug overlay that draws two fixed buttons; their return values are ignored, so clicking them
/// does nothing.
/// </summary>
public class GUIQ : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnGUI()
    {
        GUI.Button(new Rect(new Vector2(500, 200), new Vector2(100, 100)) , "previewPhotoAlbum");
        GUI.Button(new Rect(new Vector2(500, 300), new Vector2(100, 100)) , "shootComplete");
    }
}
