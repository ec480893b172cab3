/*
 * Connects the game to the Facebook SDK: Awake starts the SDK, and CheckPermissions reads the
 * current token into canPost and canFriends. Those two flags decide whether scores are posted and
 * rankings fetched. Each login or permission request answers through a callback that rereads the
 * token before acting. Screenshots are read at the end of a frame, then either uploaded to a web
 * form and shared as a link, or posted as a photo through the Graph API. Every Graph answer passes
 * CheckForAuthentication first, and score answers become ranking rows that each fetch their own
 * photo.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class FBController : MonoBehaviour
{
    /// <summary>
    /// Filled by CheckPermissions from the SDK's current token; null means no one is logged in.
    /// </summary>
    Facebook.Unity.AccessToken accessToken;
    [SerializeField]
    GameObject facebookEntry;
    [SerializeField]
    GameObject facebookRankingEntry;
    [SerializeField]
    GameObject facebookContainer;
    [SerializeField]
    GameObject facebookRankingContainer;

    /// <summary>
    /// Both flags are set only by CheckPermissions and cleared together by CheckForAuthentication;
    /// UpdateScore, ShareImage and FetchFriendsRanking read them before calling the Graph API.
    /// </summary>
    bool canPost = false;
    bool canFriends = false;

    /// <summary>
    /// Inside this class the name enabled refers to this static switch, which hides the component's
    /// own enabled property; clearing it stops UpdateScore, FetchTopScores and FetchFriendsRanking
    /// from sending any request.
    /// </summary>
    public static bool enabled = true;

    /// <summary>
    /// Init is called only while the SDK reports itself uninitialized; when it is already up, only
    /// the activation event is sent and InitCallback does not run.
    /// </summary>
    void Awake()
    {
        if (!Facebook.Unity.FB.IsInitialized)
        {

            Debugger.Log("not init.....");

            // Initialize the Facebook SDK
            Facebook.Unity.FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            Debugger.Log("inited...");
            // Already initialized, signal an app activation App Event
            Facebook.Unity.FB.ActivateApp();
        }
    }

    public void Test()
    {
        Debugger.Log(" " + Facebook.Unity.FB.IsLoggedIn);
    }

    public bool CanPostToFB()
    {
        return canPost;
    }

    public bool CanSeeFriends()
    {
        return canFriends;
    }

    
    public void LoginFB()
    {
        
        // The SDK takes one login at a time, so the publish request is made when the read request
        // has answered. Both report to AuthCallback, so it runs once for each request.
        if (!Facebook.Unity.FB.IsLoggedIn)
        {            
            var perms = new List<string>() { "public_profile", "user_friends" };
            // The read-permission answer is handed to AuthCallback first, and the publish request
            // is made next whatever that answer was.
            Facebook.Unity.FB.LogInWithReadPermissions(perms, delegate (Facebook.Unity.ILoginResult result)
            {
                AuthCallback(result);

                perms = new List<string>() { "publish_actions" };
                Facebook.Unity.FB.LogInWithPublishPermissions(perms, AuthCallback);
            });
        
        }
    }

    /// <summary>
    /// Requests only the friends permission; FriendsAuthCallback then refreshes the flags and loads
    /// the friends ranking.
    /// </summary>
    public void ReadScoresPermission()
    {
        var perms = new List<string>() { "user_friends" };
        Facebook.Unity.FB.LogInWithReadPermissions(perms, FriendsAuthCallback);
    }

    /// <summary>
    /// The answer goes to PublishAuthCallback, which refreshes the flags and loads the top scores.
    /// </summary>
    public void PostPermission()
    {
        var perms = new List<string>() { "publish_actions" };
        Facebook.Unity.FB.LogInWithPublishPermissions(perms, PublishAuthCallback);
    }


    /// <summary>
    /// The game-over panel is hidden before capture so it is left out of the screenshot;
    /// CaptureAndShare shows it again once the pixels are read.
    /// </summary>
    public void ShareFB()
    {
        GameController.instance.hud.SetGameoverActive(false);
        // The coroutine is started by its name as a string, so renaming CaptureAndShare breaks
        // this call without a compile error.
        StartCoroutine("CaptureAndShare");
    }

    IEnumerator CaptureAndShare()
    {
        // ReadPixels must run after rendering has finished for the frame, otherwise it reads an
        // incomplete frame buffer.
        yield return new WaitForEndOfFrame();

        //fullscreen
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        //resized
        Texture2D resized = ScaleTexture(screenTexture, Screen.width / 3, Screen.height / 3);
        Destroy(screenTexture);

        //image encoding
        byte[] dataToSave = resized.EncodeToPNG();
        Destroy(resized);
        string destination = System.IO.Path.Combine(Application.persistentDataPath, "screenshot");
        // The timestamp and a random id give each upload a distinct name. The same name forms the
        // image link passed to ShareLink after the upload.
        string fileName = "PuzzleCastle_" + System.DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + System.Guid.NewGuid().ToString("N") + ".png";

        GameController.instance.hud.SetGameoverActive(true);

        // The same path is written on every share, so each capture replaces the last local copy.
        System.IO.File.WriteAllBytes(destination, dataToSave);

        string uploadURL = "http://www.castlegames.example/2048/upload.php";
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", dataToSave, fileName);

        // The form sends the PNG under the field name image with the generated file name, which
        // the success branch reuses to build the image link.
        WWW upload = new WWW(uploadURL, wwwForm);

        yield return upload;

        // A null error means the upload finished, and only then is the link shared; on failure the
        // share UI is hidden and nothing is shared.
        if (upload.error == null)
        {
            Debug.Log("upload done :" + upload.text);
            Facebook.Unity.FB.ShareLink(new System.Uri("https://play.google.com/store/apps/details?id=com.castlegames.puzzlecastle"), "Puzzle Castle", "Grow and advance your town!", new System.Uri("http://www.castlegames.example/2048/2048images/"+fileName), ShareCallback);
        }
        else
        {
            MyAnalytics.LogFail("ImageUploadFail");
            Debug.Log("Error during upload: " + upload.error);
            GameController.instance.hud.HideShare();
        }


    }

    /// <summary>
    /// Resamples by bilinear lookup in normalized coordinates: incX reduces to 1 / targetWidth, and
    /// each destination index px is split into column px % targetWidth and row px / targetWidth.
    /// For targetWidth 360 and px 725 that is column 5, row 2, sampled at u = 5/360 and v =
    /// 2/targetHeight. The result is applied before return and the caller destroys it.
    /// </summary>
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / (float)source.width) * ((float)source.width / (float)targetWidth);
        float incY = (1.0f / (float)source.height) * ((float)source.height / (float)targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            // px / targetWidth is integer division already, so Mathf.Floor only turns the row
            // index into a float.
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * ((float)Mathf.Floor(px / targetWidth)));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        
        return result;
    }

    /// <summary>
    /// Coins are granted only when the share returns a post id; a cancel, an error or a share
    /// without a post id grants and shows nothing.
    /// </summary>
    public void ShareFBForCoins()
    {
        Facebook.Unity.FB.ShareLink(new System.Uri("https://play.google.com/store/apps/details?id=com.castlegames.puzzlecastle"), "Puzzle Castle", "Let's play Puzzle Castle!", callback: delegate(Facebook.Unity.IShareResult result) {
            if (!string.IsNullOrEmpty(result.PostId))
            {
                Debugger.Log(result.PostId);
                MyAnalytics.LogSuccess("share link for coins success");
                MyAnalytics.LogFBPID(result.PostId);
                GameController.instance.stats.AddCoins(1000);
                GameController.instance.hud.ShowMessage("1000 Coins!");
                GameController.instance.hud.ShowShareUpsell(false); //shareinappbutton    
            }
        });
	}

    public void AppInvite()
    {
        Facebook.Unity.FB.Mobile.AppInvite(new System.Uri("https://play.google.com/store/apps/details?id=com.castlegames.puzzlecastle"), callback: AppInviteCallback);
    }
    /// <summary>
    /// A cancel or any error logs a failure; otherwise the player gets 50 turns and the no-turns
    /// panel is closed.
    /// </summary>
    void AppInviteCallback(Facebook.Unity.IAppInviteResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debugger.Log("invite error");
            MyAnalytics.LogFail("invite error");
        }
        else
        {
            MyAnalytics.LogSuccess("invite success");
            GameController.instance.stats.GrantTurns(50);
            GameController.instance.hud.ShowNoTurns(false);
        }
    }

    /// <summary>
    /// Runs when the SDK answers Init; reading whatever token the SDK holds here sets the flags
    /// before any login is requested.
    /// </summary>
    private void InitCallback()
    {
        if (Facebook.Unity.FB.IsInitialized)
        {
            // Signal an app activation App Event
            Facebook.Unity.FB.ActivateApp();
            Debugger.Log("LOGGED IN ? " + Facebook.Unity.FB.IsLoggedIn);
            CheckPermissions();
            
        }
        else
        {
            MyAnalytics.LogFail("failed to init fb");
            Debugger.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Rebuilds the flags from the SDK token: no token clears both, otherwise each listed
    /// permission named publish_actions or user_friends sets its flag. For a token listing
    /// public_profile and user_friends, canFriends becomes true and canPost keeps its earlier
    /// value.
    /// </summary>
    void CheckPermissions()
    {
        accessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
        if (accessToken == null)
        {
            canFriends = false;
            canPost = false;
        }
        else
        {
            foreach (string perm in accessToken.Permissions)

            {
                Debugger.Log(perm);
                
                if (perm == "publish_actions")
                {
                    canPost = true;
                }
                else if (perm == "user_friends")
                {
                    canFriends = true;
                }
            }
        }

    }

    /// <summary>
    /// The SDK calls this when its own UI covers the game or goes away; timeScale 0 freezes
    /// time-based updates until it is set back to 1.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
            // Pause the game - we will need to hide
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

	/// <summary>
	/// Every outcome other than a cancel or an error counts as success and hides the share UI, with
	/// or without a post id.
	/// </summary>
	void ShareCallback(Facebook.Unity.IShareResult result) {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debugger.Log("ShareLink Error: " + result.Error);
            MyAnalytics.LogFail("share fail");
        }
        else if (!string.IsNullOrEmpty(result.PostId))
        {
            // Print post identifier of the shared content
            Debugger.Log(result.PostId);
            MyAnalytics.LogSuccess("share link success");
            MyAnalytics.LogFBPID(result.PostId);
            GameController.instance.hud.HideShare();
        }
        else
        {
            // Share succeeded without postID
            Debugger.Log("ShareLink success!");
            MyAnalytics.LogSuccess("share link success");
            GameController.instance.hud.HideShare();
        }
    }

    /// <summary>
    /// Does nothing unless the token held publish_actions at the last CheckPermissions.
    /// </summary>
    public void ShareImage()
    {
        if (!canPost)
        {
            return;
        }
        StartCoroutine("ShareImageShot");
    }

    /// <summary>
    /// Same capture as CaptureAndShare but at full screen size and posted straight to the user's
    /// photos with a caption through the Graph API, with no web upload.
    /// </summary>
    IEnumerator ShareImageShot()
    {
        yield return new WaitForEndOfFrame();

        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();
        byte[] dataToSave = screenTexture.EncodeToPNG();
        Destroy(screenTexture);
        string destination = System.IO.Path.Combine(Application.persistentDataPath, "screenshot");
        System.IO.File.WriteAllBytes(destination, dataToSave);

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", dataToSave, "screenshot.png");
        wwwForm.AddField("caption", "Puzzle castle is too addicting!");

        Facebook.Unity.FB.API("me/photos", Facebook.Unity.HttpMethod.POST, SSShareCallback, wwwForm);   

        GameController.instance.hud.SetGameoverActive(true);
    }

    /// <summary>
    /// Used for both halves of LoginFB, so after a full login the flags are refreshed and the HUD
    /// is told twice.
    /// </summary>
    void AuthCallback(Facebook.Unity.ILoginResult result)
    {
        Debugger.Log("AUTH " + result.Error);
        Debugger.Log("LOGGED IN " + Facebook.Unity.FB.IsLoggedIn);
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            CheckPermissions();
            MyAnalytics.LogSuccess("logged in fb");
            Debugger.Log("logged in facebook");
            GameController.instance.hud.LoggedInFB();
        }
        else
        {
            MyAnalytics.LogFail("Fail to login FB");
            Debugger.Log("User cancelled login");
        }
    }

    /// <summary>
    /// CheckPermissions runs before FetchFriendsRanking because the fetch is skipped while
    /// canFriends is false.
    /// </summary>
    private void FriendsAuthCallback(Facebook.Unity.ILoginResult result)
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            CheckPermissions();
            FetchFriendsRanking();
            MyAnalytics.LogSuccess("user_friends grant");
        }
        else
        {
            MyAnalytics.LogFail("Fail to gain user_friends");
        }
    }

    /// <summary>
    /// CheckPermissions runs first so canPost reflects the new grant before the prompt is hidden
    /// and scores are fetched.
    /// </summary>
    private void PublishAuthCallback(Facebook.Unity.ILoginResult result)
    {
        Debugger.Log("PUBLISH AUTH " + result.Error);
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            CheckPermissions();
            GameController.instance.hud.HideRequestPostPermission();
            FetchTopScores();
            MyAnalytics.LogSuccess("publish_actions grant");
        }
        else
        {
            MyAnalytics.LogFail("Fail to gain publish_actions");
        }
    }

    /// <summary>
    /// The score is sent as a string form field; nothing is sent unless logged in, canPost is set
    /// and the static switch is on.
    /// </summary>
    public void UpdateScore(string score)
    {
        if (Facebook.Unity.FB.IsLoggedIn && canPost && enabled)
        {
            string query = "/me/scores";
            Facebook.Unity.FB.API(query, Facebook.Unity.HttpMethod.POST, ScoreUpdateCallback, new Dictionary<string, string> { { "score", score } });
        }
    }

    private void SSShareCallback(Facebook.Unity.IGraphResult result)
    {
        if (!CheckForAuthentication(result))
            return;
        Debugger.Log(result.RawResult) ;
        // A photo post answers an object, so the post id is in ResultDictionary and ResultList is null.
        Debugger.Log(" " + result.ResultDictionary.ContainsKey("post_id"));
        if (result != null && result.ResultDictionary.ContainsKey("post_id"))
        {
            MyAnalytics.LogSuccess("share photo success");
            print("SSShareCallback update call back " + result.RawResult);
        }
        if (result != null && result.ResultList != null && result.ResultList.Contains("fail test"))
        {
            print("fail test");
        }
    }

    /// <summary>
    /// Only logs the raw answer, after the authorization check.
    /// </summary>
    private void ScoreUpdateCallback(Facebook.Unity.IGraphResult result)
    {
        if (!CheckForAuthentication(result))
            return;
        print("score update call back "+result.RawResult);
    }

    /// <summary>
    /// Both fetches query the same app-wide scores edge and differ only in callback; this one feeds
    /// the game-over list.
    /// </summary>
    public void FetchTopScores()
    {
        if (Facebook.Unity.FB.IsLoggedIn && enabled)
        {
            string query = "/" + Facebook.Unity.FB.AppId + "/scores";
            Facebook.Unity.FB.API(query, Facebook.Unity.HttpMethod.GET, FetchScoreCallback, (IDictionary<string, string>)null);
        }
    }

    public void FetchFriendsRanking()
    {
        if (Facebook.Unity.FB.IsLoggedIn && canFriends && enabled)
        {
            string query = "/" + Facebook.Unity.FB.AppId + "/scores";
            Facebook.Unity.FB.API(query, Facebook.Unity.HttpMethod.GET, FetchRankingCallback, (IDictionary<string, string>)null);
        }

    }


    /// <summary>
    /// The answer's dictionary values are lists of score entries, each holding a score and a user
    /// with id and name. Rows are added without clearing; FacebookRankingController destroys them
    /// when it is disabled.
    /// </summary>
    void FetchRankingCallback(Facebook.Unity.IGraphResult result)
    {
        if (!CheckForAuthentication(result))
            return;
            
        // Zero scores are skipped before counting, so they use up no rank. For example, scores 50,
        // 0, 30 get ranks 1 and 2.
        int count = 0;
        Debugger.Log(result.RawResult);
        foreach (System.Collections.IList datas in result.ResultDictionary.Values)
        {
           
            foreach (System.Collections.IDictionary item in datas)
            {
                // Compares the text form of the score, so only a score that prints as 0 is
                // skipped.
                if (item["score"].ToString() == "0") continue; //invalid score
                count++;

                LoadUserPhotoAndSetRanking(item, count);

            }
        }
    }

    void LoadUserPhotoAndSetRanking(System.Collections.IDictionary item, int rank)
    {
        //Create rankings on Ranking
        //create new game object from the prefab
        GameObject newRanking = (GameObject)Instantiate(facebookRankingEntry);

        //set parent as rankings container
        newRanking.transform.SetParent(facebookRankingContainer.transform, false);

        //attach photo (otherwise photo are stored in a queue and we can't match photo and score)
        var user_photo = ((System.Collections.IDictionary)item["user"])["id"].ToString() + "/picture?type=square&height=100&width=100";
        // Each row's photo request keeps its own row and rank in the closure, so answers arriving
        // out of order still land on the matching row.
        Facebook.Unity.FB.API(user_photo, Facebook.Unity.HttpMethod.GET, delegate (Facebook.Unity.IGraphResult photo)
        {
            // The sprite rectangle is 100 by 100, the size asked for in the picture query; a
            // missing texture passes null to SetScore.
            newRanking.GetComponent<FBEntry>().SetScore(item["score"].ToString(), ((System.Collections.IDictionary)item["user"])["name"].ToString(), rank.ToString(), photo.Texture == null ? null : Sprite.Create(photo.Texture, new Rect(0, 0, 100, 100), new Vector2()));
        });
    }

    /// <summary>
    /// Fills the game-over list with at most five nonzero scores, numbered in answer order.
    /// </summary>
    void FetchScoreCallback(Facebook.Unity.IGraphResult result)
    {
        if (!CheckForAuthentication(result))
            return;
        // Each fetch replaces the rows of the one before.
        for (int i = 0; i < facebookContainer.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed while this
            // loop runs and every old row is removed.
            Destroy(facebookContainer.transform.GetChild(i).gameObject);
        }
        int count = 0;
        Debugger.Log(result.RawResult);
        foreach (System.Collections.IList datas in result.ResultDictionary.Values)
        {
            
            foreach (System.Collections.IDictionary item in datas)
            {
            // count persists across the outer loop, so the cap of five holds over all lists: once
            // five rows exist, each later list breaks out at its first entry.
            if (count >= 5) break;
            if (item["score"].ToString() == "0") continue; //invalid score
            count++;

            LoadUserGameOverRanking(item, count);
            
            }
        }
    }


    void LoadUserGameOverRanking(System.Collections.IDictionary item, int rank)
    {
        //Create rankings on gameover
        //create new game object from the prefab
        GameObject newFacebook = (GameObject)Instantiate(facebookEntry);

        //set parent as rankings container
        newFacebook.transform.SetParent(facebookContainer.transform, false);

        Facebook.Unity.FB.API(((System.Collections.IDictionary)item["user"])["id"].ToString() + "/picture?type=square&height=100&width=100", Facebook.Unity.HttpMethod.GET, delegate(Facebook.Unity.IGraphResult photo)
        {
            // The rank passed here is empty, so game-over rows show no position even though one is
            // counted.
            newFacebook.GetComponent<FBEntry>().SetScore(item["score"].ToString(), ((System.Collections.IDictionary)item["user"])["name"].ToString(), "", photo.Texture == null ? null : Sprite.Create(photo.Texture, new Rect(0, 0, 100, 100), new Vector2()));
        });
    }


    /// <summary>
    /// Detects a revoked authorization by its message text in the raw answer; on a match the user
    /// is logged out, both flags are cleared, and false tells the Graph callbacks to stop before
    /// reading the result.
    /// </summary>
    bool CheckForAuthentication(Facebook.Unity.IGraphResult result)
    {
        if (result.RawResult.Contains("Error validating access token: The user has not authorized application"))
        {
            MyAnalytics.LogFail("fail to authenticate already logged in session.. logging out");
            Facebook.Unity.FB.LogOut();
            canPost = false;
            canFriends = false;
            return false;
        }
        return true;
    }
}
