/*
 * One call fills the row's three labels and picture; the four UI references are set in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a Facebook score list.
/// </summary>
public class FBEntry : MonoBehaviour
{
    [SerializeField]
    Text scoreText;
    [SerializeField]
    Text nameText;
    [SerializeField]
    Text rankText;
    [SerializeField]
    Image photo;

    public void SetScore(string score, string name, string rank, Sprite photo)
    {
        scoreText.text = score;
        nameText.text = name;
        rankText.text = rank;
        // The this. prefix is needed because the photo parameter hides the field.
        this.photo.sprite = photo;
    }
}
