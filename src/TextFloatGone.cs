/*
 * Floats a pooled sprite upward by moveAmountY, fading it on the way, and returns it to pool
 * poolID on arrival.
 */
using UnityEngine;
using System.Collections;

public class TextFloatGone : MonoBehaviour {

    [SerializeField]
    private int poolID;
    [SerializeField]
    private float moveAmountY = 1.0f;
    [SerializeField]
    private float moveSpeed = 1.0f;

    private Vector3 destination;
    private Color startColor;
    private SpriteRenderer sprite;

	void Awake () {
        sprite = GetComponent<SpriteRenderer>();
        startColor = sprite.color;
	}

    /// <summary>
    /// num is not used; the call plays the coin sound and restarts the float from the current
    /// position with the colour captured in Awake.
    /// </summary>
    public void SetNum(int num)
    {
        SoundController.instance.PlayCoins();
        sprite.color = startColor;
        destination = transform.position;
        destination.y += moveAmountY;
        StartCoroutine("MoveUp");
    }

    IEnumerator MoveUp()
    {
        while(transform.position != destination)
        {
            transform.position = Vector3.MoveTowards(transform.position, destination, moveSpeed * Time.deltaTime);

            // Fading starts only within 1 unit of the destination, at 0.5 alpha per second; with
            // the default moveAmountY of 1, that covers the whole trip.
            if (destination.y - transform.position.y <= 1.0f)
            {
                Color col = sprite.color;
                col.a -= Time.deltaTime * 0.5f;
                sprite.color = col;
            }

            yield return null;
        }
        FastPoolManager.GetPool(poolID).FastDestroy(this);
    }
}
