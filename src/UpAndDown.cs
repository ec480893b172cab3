/*
 * Bobs an object vertically. It first heads move units down at speed, then every 0.5 s retargets
 * move units up or down from wherever it has reached, alternating direction.
 */
using UnityEngine;
using System.Collections;

public class UpAndDown : MonoBehaviour {

    [SerializeField]
    float move;
    [SerializeField]
    float speed;

    Vector3 dest;

	// Use this for initialization
	void Start () {
        dest = new Vector3(transform.position.x, transform.position.y - move, 0);
        StartCoroutine("StartUpAndDown");
	}

    IEnumerator StartUpAndDown()
    {
        float timer = 0;
        int dir = 1;

        while(true)
        {
            timer += Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, dest, speed * Time.deltaTime);
            if(timer >= 0.5f)
            {
                timer = 0.0f;
                // dir starts at 1, so the first switch heads up and the next heads down; the z of
                // each target is set to 0.
                dest = new Vector3(transform.position.x, transform.position.y + (move * dir), 0);
                dir *= -1;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Restarting the named coroutine resets its timer and direction, so bobbing begins afresh,
    /// heading down from pos.
    /// </summary>
    public void NewLoc(Vector3 pos)
    {
        StopCoroutine("StartUpAndDown");
        transform.position = pos;
        dest = new Vector3(transform.position.x, transform.position.y - move, 0);
        StartCoroutine("StartUpAndDown");
    }
}
