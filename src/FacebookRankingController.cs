using UnityEngine;

public class FacebookRankingController : MonoBehaviour
{
    [SerializeField]
    GameObject container;
    [SerializeField]
    GameObject loginFb;
    [SerializeField]
    GameObject requestPermission;

    /// <summary>
    /// When logged out, this shows the login prompt. When logged in without friends permission, it
    /// requests that permission; the grant callback then fetches the ranking. When logged in with it,
    /// it fetches the ranking.
    /// </summary>
    void OnEnable()
    {
        //check whether logged in and friends permission
        if (!Facebook.Unity.FB.IsLoggedIn)
        {
            loginFb.SetActive(true); 
        } 
        else
        {
            if (!GameController.instance.social.CanSeeFriends())
            {
                GameController.instance.social.ReadScoresPermission();
            }
            else
            {
                GameController.instance.social.FetchFriendsRanking();
            }
            loginFb.SetActive(false); 
        }   
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so childCount stays fixed during this loop.
    /// Reopening the panel therefore starts empty.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < container.transform.childCount; i++)
        {
            Destroy(container.transform.GetChild(i).gameObject);
        }
    }
}
