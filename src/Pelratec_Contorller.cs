/*
 * Drives the shutter button. A short tap takes a photo, a long press records video with a progress
 * ring, and releasing or filling the ring stops it. Start raises ShootEvent with the button and
 * three handlers, which ShootClick_Tool wires to the button. IsRecord then switches Progress
 * between filling the ring and resetting it. Photo and video paths go to UnityShootComplete as
 * type "0" or "1".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pelratec_Contorller : MonoBehaviour
{
    /// <summary>
    /// 是否开始拍摄
    /// </summary>
    private bool IsRecord;

    private float Current;

    public static event ShotEventHandler ShootEvent;
    /// <summary>
    /// 拍摄速度
    /// </summary>
    private float timeSpeed;
    // Start is called before the first frame update

    void Start()
    {
        // Only subscribers added before this Start receive the handlers; with none, the button
        // stays unwired.
        ShootEvent?.Invoke(Pelratec_View.Instance.Btn_Camera, delegate
        {
            //实现点击委托的方法
            if (ShootClick_Tool.Instance.isPress)
            {
                Debug.Log("点击");
                //闪光灯动画
                Pelratec_View.Instance.image_.gameObject.SetActive(true);
                StartCoroutine(Delay());
                CapturePhoto.instance.CaptureImage(Pelratec_View.Instance.image_);

                //截屏
                CapturePhoto.instance.SavePhotoToAlbum((PhotoPath) => {
                    MainScriptsObj.Inst.UnityShootComplete("0", PhotoPath);

                });
            }
        }, delegate
        {
            //实现长按委托的方法
            Debug.Log("长按");
            PELRATEC_RecordVideo.Instance.OnStartRecord();
            Pelratec_View.Instance.Back.gameObject.SetActive(false);
            Pelratec_View.Instance.Photo.gameObject.SetActive(false);
            IsRecord = true;
        }, delegate
        {
            // isPressUp is set only when the long press fired, so releasing a short tap does not
            // stop a recording.
            if (ShootClick_Tool.Instance.isPressUp)
            {
                IsRecord = false;
                Pelratec_View.Instance.Back.gameObject.SetActive(true);
                Pelratec_View.Instance.Photo.gameObject.SetActive(true);
                Pelratec_View.Instance.Btn_Camera.GetComponent<Animator>().SetBool("Back", true);
                Pelratec_View.Instance.Btn_Camera.GetComponent<Animator>().SetBool("Start", false);
                Debug.Log("长按抬起");
                PELRATEC_RecordVideo.Instance.OnStopRecord((vedioPath) => { 
                    MainScriptsObj.Inst.UnityShootComplete("1", vedioPath);
                });
            }
        });

    }
    private void Update()
    {
        Progress();
    }


    /// <summary>
    /// 进度球
    /// </summary>
    public void Progress()
    {
        if (IsRecord == true)
        {
            Pelratec_View.Instance.Btn_Camera.GetComponent<Animator>().SetBool("Start", true);
            Pelratec_View.Instance.Btn_Camera.GetComponent<Animator>().SetBool("Back", false);
            // At 0.11 per frame over 100, the ring fills in about 910 frames, so recording length
            // depends on frame rate.
            Current = Current + 0.11f;
            Pelratec_View.Instance.Loading.GetComponent<Image>().fillAmount = Current / 100;

            // fillAmount is clamped to 1, so a full bar ends the recording here as a release would.
            if (Pelratec_View.Instance.Loading.GetComponent<Image>().fillAmount == 1)
            {
                IsRecord = false;
                Pelratec_View.Instance.Back.gameObject.SetActive(true);
                Pelratec_View.Instance.Photo.gameObject.SetActive(true);
                PELRATEC_RecordVideo.Instance.OnStopRecord((vedioPath) => {
                    MainScriptsObj.Inst.UnityShootComplete("1", vedioPath);
                });
            }
        }
        else
        {
            Current = 0;
            Pelratec_View.Instance.Loading.GetComponent<Image>().fillAmount = 0;
        }
    }

    IEnumerator Delay()
    {
        // A zero wait still resumes on a later frame, so the flash image shows briefly before it
        // is hidden.
        yield return new WaitForSeconds(0f);
        Pelratec_View.Instance.image_.gameObject.SetActive(false);
    }




}
