/*
 * An empty component; SetMaker finds marker objects by searching for it.
 */
using UnityEngine;

public class MD5Name : MonoBehaviour
{
   
}
