/*
 * Downloads background images one per second and caches them on disk. The first instance becomes
 * the static Instance, survives scene loads and starts a coroutine that polls
 * GameManager.ImagesToDownload, while later instances destroy themselves. Each downloaded image is
 * re-encoded as JPG, written under persistentDataPath/images and added to
 * GameManager.ExternalAssets.
 */
using System.Collections.Generic;
using System.IO;
using MovementEffects;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class ImageDownloaderService : MonoBehaviour
{
    public static ImageDownloaderService Instance;

    /// <summary>
    /// Base address for downloads, read from the IMAGES_URL environment variable when it is set;
    /// each image name is appended with a .jpg suffix.
    /// </summary>
    private string url = System.Environment.GetEnvironmentVariable("IMAGES_URL") ?? @"http://assets.example/lolassets/backgrounds/";

    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // CancelWith ties the loop to this object, so the loop stops when the object is
            // destroyed.
            Timing.RunCoroutine(ImageDownloader().CancelWith(gameObject));
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Each pass takes at most one name from the front of the queue, and only while low-bandwidth
    /// mode is off. The name is removed before downloading, so a failed download is dropped rather
    /// than retried. An image already on disk is skipped without being added to ExternalAssets.
    /// </summary>
    IEnumerator<float> ImageDownloader()
    {
        while (true)
        {
            if (GameManager.ImagesToDownload.Count > 0 && GameManager.LowBandwidthMode == false)
            {
                string imageName = GameManager.ImagesToDownload[0];

                GameManager.ImagesToDownload.RemoveAt(0);

                string expectedFile = Application.persistentDataPath + "/images/" + imageName + ".jpg";

                if (!File.Exists(expectedFile))
                {
                    WWW imgLink = new WWW(url + imageName + ".jpg");
                    yield return Timing.WaitUntilDone(imgLink);

                    if (imgLink.error == null)
                    {
                        Texture2D texture2D = imgLink.texture;

                        byte[] data = texture2D.EncodeToJPG();

                        Directory.CreateDirectory(Application.persistentDataPath + "/images/");
                        File.WriteAllBytes(Application.persistentDataPath + "/images/" + imageName + ".jpg", data);

                        GameManager.ExternalAssets.Add(imageName, texture2D);
                    }
                }
            }

            yield return Timing.WaitForSeconds(1f);
        }
    }
}
