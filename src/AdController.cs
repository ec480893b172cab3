/*
 * Reads a comma-separated ad configuration from a server at start, then sets up AdMob banner and
 * interstitial ads and Unity Ads videos with optional rewards. Interstitials are shown through the
 * load event: a show request only loads one, and HandleAdLoaded displays it once it arrives. Every
 * video method routes through ShowVideoAds, whose callback grants coins or turns only for a
 * finished video. When stats.HasAds is false, no AdMob object is created.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class AdController : MonoBehaviour {
	private const string serverUrl = "http://config.example/app/puzzle_castle.php";
	private static int coinsToGive;
    public static int googleAds = 0;
    public static int vidAds = 0;

    [SerializeField] string admobInterstitial;
    [SerializeField] string admobBanner;

    InterstitialAd interstitialAd;
    static string message = string.Empty;
    static string del = string.Empty;

    BannerView bannerAd;

    bool hasAdmobInterstitial = false;
    bool hasAdmobBanner = false;
    bool hasUnityAds = true;
    bool hasAdColonyAds = false;

    bool hasStartAd = false;
    bool hasEndAd = false;
    int endAdType = 1;

    /// <summary>
    /// Set from the server's third field. The value 100 stays in place when the request fails.
    /// </summary>
    public static int interstitialInterval = 100;

    public delegate void Callback<T> (T value);

	void Start () {
		StartCoroutine ("CheckServer");
	}

	IEnumerator CheckServer () {
		WWW hs_get = new WWW (serverUrl);
		yield return hs_get;

		if (hs_get.error != null)
		{
            // On a failed request only the interstitial is set up. The Unity Ads flag and the
            // start and end ad flags keep their defaults.
            InitAdmob (false, true);
            
        }
        else
        {
            
            // Fields by index are 0 banner, 1 interstitial, 2 interval, 3 Unity Ads, 4 AdColony, 5
            // start ad and 6 end ad, where 1 means on. A response with fewer than seven fields, or
            // a third field that is not an integer, makes this coroutine throw before InitAdmob
            // runs.
            string[] data = hs_get.text.Split(',');
            interstitialInterval = int.Parse(data[2]);
            hasUnityAds = data[3] == "1";
            hasAdColonyAds = data[4] == "1";

            hasStartAd = data[5] == "1";
            hasEndAd = data[6] == "1";

            InitAdmob (data[0] == "1", data[1] == "1");
        }
	}

    public void ShowStartAd () {
        if (hasStartAd) {
            ShowAdInterstitial ();
        }
    }

    public void ShowEndAd () {
        if (hasEndAd) {
            ShowAdInterstitial ();
        }
    }

    void InitAdmob (bool banner, bool interstitial) {
        if (GameController.instance.stats.HasAds == false) {
            return;
        }
        if (interstitial) {
            // An empty inspector id leaves the matching flag false, so later show calls return
            // early.
            if (admobInterstitial != string.Empty) {
                hasAdmobInterstitial = true;
                interstitialAd = new InterstitialAd (admobInterstitial);
                // Every load that completes fires HandleAdLoaded, which shows the ad straight
                // away.
                interstitialAd.AdLoaded += (HandleAdLoaded);
            }
        }
        
        if (banner) {
            if (admobBanner != string.Empty) {
                hasAdmobBanner = true;
                bannerAd = new BannerView (admobBanner, AdSize.Banner, AdPosition.Top);
                AdRequest request = new AdRequest.Builder ().Build ();
                bannerAd.LoadAd (request);
            }
        }
    }

    public void HandleAdLoaded (object sender, System.EventArgs args)
    {
        interstitialAd.Show ();
    }

    public void ShowCommericalBreak () {
        message = string.Empty;
        MyAnalytics.LogClick ("commerical");
        GameController.instance.stats.AdsViewed ++;
        ShowVideoAdWithReward (true);
        // The commercial button is hidden right after the video is asked for, whether or not it
        // plays.
        GameController.instance.hud.ShowCommericalButton (false);
    }

    void ShowVideoAdWithReward (bool reward) {
        if (reward) {
            ShowUnityRewardAds();
        } else {
            ShowUnityNoRewardAds();
        }
    }

    public void ShowNoRewardAd () {
        GameController.instance.stats.AdsViewed ++;
        ShowVideoAdWithReward (false);
    }

    public void ShowBanner (bool show) {
        if (!hasAdmobBanner) {
            return;
        }
        if (show) {
            bannerAd.Show ();
        }
        else {
            bannerAd.Hide ();
        }
    }
    
    
	public void ShowAdInterstitial () {
		if (hasAdmobInterstitial == false || GameController.instance.stats.HasAds == false) {
			return;
		}
        // googleAds counts requests, not ads actually shown.
        googleAds++;
        LoadAdmobInterstitial ();
    }

    void LoadAdmobInterstitial () {
        AdRequest request = new AdRequest.Builder().Build();
        interstitialAd.LoadAd(request);
    }

    public void ShowTurnAds () {
        ShowVideoAds("rewardedVideo", (bool completed) =>
        {
            if(completed) {
                // A finished video grants 50 turns and closes the no-turns prompt.
                GameController.instance.stats.GrantTurns (50);
                GameController.instance.hud.ShowNoTurns (false);
            }
        });
    }

   public void ShowCoinAds () {
        ShowVideoAdWithReward (true);
    }

	public void ShowUnityAds () {
		
        ShowVideoAdWithReward (false);
	}

	void ShowUnityRewardAds () {
        ShowVideoAds ("rewardedVideo", (bool complete) => {
            if (complete) {
                // A finished video pays 400 coins and reports it on the HUD.
                GameController.instance.stats.AddCoins(400);
                GameController.instance.hud.ShowMessage(400 + " rewarded");
            }
        });
	}

	void ShowUnityNoRewardAds () {
        
        ShowVideoAds ("rewardedVideo", (bool complete) => {
            if (complete) {
            }
        });
	}

    /// <summary>
    /// complete runs only for ShowResult.Finished. A skipped or failed video, or one asked for while
    /// Unity Ads is not ready or is turned off by the server, gives no reward.
    /// </summary>
    void ShowVideoAds (string zone, Callback<bool> complete) {
        if (hasUnityAds && Advertisement.IsReady())
        {
            Advertisement.Show (zone, new ShowOptions
            {
                resultCallback = result =>
                {
                    if (result == ShowResult.Finished)
                    {
                        complete (true);
                        // vidAds counts only finished videos and is raised after the reward has
                        // run.
                        vidAds ++;
                    }
                }
            });
        }
    }
}
