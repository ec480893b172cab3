/*
 * Makes a citizen wander near its home. Each leg picks a random point offset along one axis from
 * the home and lerps to it.
 */
using UnityEngine;
using System.Collections;

public class CitizenController : MonoBehaviour {
    public Transform home;
    public float returnTime;

    [SerializeField] int maxDistance = 2;
    float time = 0;

    Vector3 pos;
    Vector3 dest;

    public void SetHome (Transform trans) {
        home = trans;
        StartCoroutine ("Walk");
    }

    IEnumerator Walk () {
        
        pos = transform.position;
        dest = RandomDest ();

        while (true) {
            // Dividing by 3 makes each walk take 3 seconds, since Lerp clamps at 1. The citizen
            // then stands still until time passes 3, another 6 seconds, before it picks a new
            // point.
            time += Time.deltaTime / 3f;
            transform.position = Vector3.Lerp (pos, dest, time);
            yield return null;
            if (time > 3) {
                time = 0;
                pos = transform.position;
                dest = RandomDest ();
            }
        }
    }

    Vector3 RandomDest () {
        bool idk = (Random.Range (0,2) == 0);
        float x = (idk) ? Random.Range (-1 * maxDistance, maxDistance) + 0.5f : 0.5f;
        float y = (idk) ? 0.5f : Random.Range (-1 * maxDistance, maxDistance) + 0.5f;
        return new Vector3 (home.position.x + x, home.position.y + y, home.position.y + y);
    }
}
