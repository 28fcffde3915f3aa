/*
 * Holds one ad's link and image address and downloads its image: Init stores both strings, and
 * Load starts a request whose coroutine waits for it and keeps the texture only if no error came
 * back.
 */
using System.Collections;
using UnityEngine;

public class AdUnit : MonoBehaviour
{
    public string url;
    public string imageUrl;
    public Texture2D image;
    public string urlScheme;
    public string packageName;

    // Use this for initialization
    public void Init(string url, string imageUrl)
    {
        this.url = url;
        this.imageUrl = imageUrl;
    }

    public void Load()
    {
        WWW www = new WWW(imageUrl);
        if (www.error != null || !TextValidator.isValid(www.text))
        {
            Debug.Log("WWW ERROR");
        }
        StartCoroutine(LoadImage(www));
    }

    IEnumerator LoadImage(WWW www)
    {
        yield return www;
        if (www == null || www.error != null)
            yield break;
        image = www.texture;
    }
}
