/*
 * Reads one GPS fix and keeps placing ARCamera's LatLong at it. Start waits on StartGPS, which
 * stores lastData once location is running. Update calls SetPos every frame, with 0, 0 until a fix
 * arrives.
 */
using System.Collections;
using UnityEngine;

public class SetCamera : MonoBehaviour
{
    public GameObject ARCamera;
    float latitude;
    float longitude;
    // Use this for initialization
    IEnumerator Start()
    {
        yield return StartCoroutine(StartGPS());
    }

    // Update is called once per frame
    void Update()
    {
        if (ARCamera.GetComponent<LatLong>() != null)
        {
            ARCamera.GetComponent<LatLong>().SetPos(latitude, longitude);
        }

    }

    IEnumerator StartGPS()
    {
        if (!Input.location.isEnabledByUser)
        {
            yield break;
        }

        // Desired accuracy and update distance of 1 metre each.
        Input.location.Start(1, 1);
        int maxWait = 20;
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }
        // Gives up without a fix after 20 one-second waits while still initializing.
        if (maxWait < 1)
        {
            yield break;
        }
        if (Input.location.status == LocationServiceStatus.Failed)
        {
            yield break;
        }

        SetGps();

        Input.location.Stop();
        StopCoroutine(StartGPS());

    }

    void SetGps()
    {
        latitude = Input.location.lastData.latitude;
        longitude = Input.location.lastData.longitude;

    }

    /// <summary>
    /// 重新定位
    /// </summary>
    public void RefreshGps()
    {
        StartCoroutine(StartGPS());
    }

}
