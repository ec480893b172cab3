/*
 * Fades a set of sprite renderers, and optionally text meshes, between an opaque colour and full
 * transparency over a set time. Start builds both end colours from the first renderer's and the
 * first text mesh's colours. Update lerps every element toward the target each frame. FadeIt
 * chooses the direction and restarts the clock.
 */
using UnityEngine;

public class FadeMe : MonoBehaviour {
    [SerializeField]
    private SpriteRenderer[] renderer;
    [SerializeField]
    private TextMesh[] textMesh;
    [SerializeField]
    private float maxA = 1.0f;
    [SerializeField]
    private float seconds = 2.0f;
    private bool fade = true;

    private Color startColor;
    private Color endColor;
    private Color currentColor;

    private Color startTextColor;
    private Color endTextColor;
    private Color currentTextColor;

    private float textSeconds;

    private float time;

    private bool hasText;

	// Use this for initialization
	void Start () {
        // With no renderers the component does nothing, here and in Update, since both index
        // renderer[0].
        if(renderer.Length <= 0)
        {
            return;
        }
        startColor = renderer[0].color;
        startColor.a = maxA;
        endColor = startColor;
        endColor.a = 0.0f;

        if(textMesh.Length > 0)
        {
            // Text uses a span 0.15 s shorter, so with seconds at 2 it reaches its end colour at
            // 1.85 s, ahead of the sprites.
            textSeconds = seconds - 0.15f;
            hasText = true;
            startTextColor = textMesh[0].color;
            startTextColor.a = 1.0f;
            endTextColor = startTextColor;
            endTextColor.a = 0.0f;
        }
	}

    public void FadeIt(bool fade)
    {
        this.fade = fade;
        // Resetting time makes the next frame lerp from the full start or end colour rather than
        // from the current one.
        time = 0;
    }
	
	// Update is called once per frame
	void Update () {
        if(renderer.Length <= 0)
        {
            return;
        }

        // Progress is judged only by renderer[0]'s alpha. Color.Lerp clamps t to 1, so once time
        // passes seconds the alpha lands exactly on 0 and this branch stops.
        if(fade && renderer[0].color.a != 0.0f)
        {
            time += Time.deltaTime;

            float perc = time / seconds;
            currentColor = Color.Lerp(startColor, endColor, perc);
            foreach(SpriteRenderer rend in renderer)
            {
                rend.color = currentColor;
            }

            if (hasText)
            {
                currentTextColor = Color.Lerp(startTextColor, endTextColor, time / textSeconds);
                foreach(TextMesh txt in textMesh)
                {
                    txt.color = currentTextColor;
                }
            }
        }else if(renderer[0].color.a != 1.0f && !fade)
        {
            time += Time.deltaTime;

            float perc = time / seconds;
            currentColor = Color.Lerp(endColor, startColor, perc);
            foreach(SpriteRenderer rend in renderer)
            {
                rend.color = currentColor;
            }
            if (hasText)
            {
                currentTextColor = Color.Lerp(endTextColor, startTextColor, time / textSeconds);
                foreach (TextMesh txt in textMesh)
                {
                    txt.color = currentTextColor;
                }
            }
        }
	}
}
