// Stand-in for the 3D-text renderer plug-in: it holds the text it would draw.
using UnityEngine;

public class VTextInterface : MonoBehaviour
{
    public string RenderText = "";
}
