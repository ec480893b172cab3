/*
 * Shows a number in a pooled text mesh, floats it up by moveAmountY while fading, then returns it
 * to pool poolID.
 */
using UnityEngine;
using System.Collections;

public class TextMeshFloatGone : MonoBehaviour {

    [SerializeField]
    private int poolID;
    [SerializeField]
    private float moveAmountY = 1.0f;
    [SerializeField]
    private float moveSpeed = 1.0f;
    private Vector3 destination;
    private Color startColor;

    private TextMesh text;

    void Awake()
    {
        text = GetComponent<TextMesh>();
        startColor = text.color;
    }

    public void SetNum(int num)
    {
        text.text = num.ToString();
        text.color = startColor;
        destination = transform.position;
        destination.y += moveAmountY;
        StartCoroutine("MoveUp");
    }

    IEnumerator MoveUp()
    {
        // MoveTowards lands exactly on the target, so this exact comparison ends the loop.
        while (transform.position != destination)
        {
            transform.position = Vector3.MoveTowards(transform.position, destination, moveSpeed * Time.deltaTime);
            
            Color col = text.color;
            // Alpha falls 0.5 per second for the whole trip; with the defaults of 1 unit at speed
            // 1, the trip takes 1 s and ends about 0.5 below the starting alpha.
            col.a -= Time.deltaTime * 0.5f;
            text.color = col;

            yield return null;
        }
        FastPoolManager.GetPool(poolID).FastDestroy(this);
    }
}
