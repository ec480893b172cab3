/*
 * Requests the serialized url once at start, skipping the request when the url is empty, and on
 * success splits the response text on commas.
 */
using UnityEngine;
using System.Collections;

public class CBServerController : MonoBehaviour {

    [SerializeField] string url;

    void Start () {
        if (url != string.Empty) {
            StartCoroutine ("CheckServer");
        }
    }

    IEnumerator CheckServer () {
        WWW hs_get = new WWW (url);
        yield return hs_get;

        if (hs_get.error != null)
        {
        }
        else
        {
            string[] data = hs_get.text.Split(',');
            
        }
    }
}
