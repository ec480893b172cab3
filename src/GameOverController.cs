using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-over panel: the score, and when logged in to Facebook, the score post, the top five, the
/// share button and the request for the post permission.
/// </summary>
public class GameOverController : MonoBehaviour
{
    [SerializeField]
    Text scoreText;
    [SerializeField]
    GameObject share;
    [SerializeField]
    GameObject requestPermission;

    public void Showing()
    {
        GameController gc = GameController.instance;
        scoreText.text = gc.stats.score.ToString();
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            gc.social.UpdateScore(gc.stats.score.ToString());
            gc.social.FetchTopScores();
            ShowShare();
            requestPermission.SetActive(!gc.social.CanPostToFB());
        }
    }

    public void ShowShare()
    {
        share.SetActive(true);
    }

    public void HideShare()
    {
        share.SetActive(false);
    }

    public void HideRequestPermission()
    {
        requestPermission.SetActive(false);
    }
}
