/*
 * Checks the services around the board: HUD panels, quitting, achievements, the item queuer, ads,
 * Facebook, promotions, the upload and promo servers, and sounds. Each test starts from fresh
 * saved data through Start, which also clears http_proxy. Tests that need server settings call
 * Serve, which points http_proxy at the local server, and then Load again so the game fetches
 * through it. Results are read from the screen text, from the console log captured by Load, and
 * from private fields read through Field.
 */
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static Play;

// The HUD, achievements, the item queuer, ads, Facebook, promotions, the servers, sounds.
public class ServiceTests
{
    [Fact]
    public void HudPanelsOpenAndTheBackKeyClosesThem()
    {
        Start();
        foreach (string panel in new[] { "Options", "Achievements", "TileShop", "FBRanking", "UpgradeList", "Feedback" })
        {
            // Each panel, opened through its Show method with true, must be reported by
            // HudDisplayed, and one escape must close it.
            Run("click HUD.Show" + panel + " true");
            Assert.NotNull(gc.hud.HudDisplayed());
            Run("key escape");
            Assert.Null(gc.hud.HudDisplayed());
        }
        // These panels and messages can be open at the same time; the loop below finds each one in
        // the screen text.
        Run("click HUD.ShowOptions true", "click HUD.ShowMessageBox Hello", "click HUD.ShowMenu true", "click HUD.ShowShareUpsell true",
            "click HUD.ShowDoubleIncomeBuff true", "click HUD.ShowCommericalButton true", "click HUD.ShowRestartButton true", "click HUD.ShowMessage Hi");
        foreach (string open in new[] { "[options] Sound ON Music ON", "[messageBox] Hello", "[welcome]", "[shareUpsell]", "[doubleIncomeBuffButton]", "[commericalButton]", "[restartButton]", "message: Hi" })
        {
            Assert.Contains(open, Shown);
        }
        // The ShowMessage text goes away on its own within two seconds.
        Run("wait 2");
        Assert.DoesNotContain("message: Hi", Shown);
    }

    [Fact]
    public void EscapeOpensTheQuitPanelAndQuitEndsTheSession()
    {
        Start();
        // With no panel open, escape brings up the quit panel and a second escape hides it.
        Run("key escape");
        Assert.True(Open("quitPanel"));
        Run("key escape");
        Assert.False(Open("quitPanel"));

        bool quit = false;
        System.Action onQuit = () => quit = true;
        // Quit shows here through Application.quitting. The handler is removed before the
        // assertions so it does not outlive the test.
        Application.quitting += onQuit;
        Run("click GameController.QuitDo", "click GameController.Quit");
        Application.quitting -= onQuit;
        Assert.True(quit);
        Assert.Contains("Analytics: Quit sessionGames=1, coins=0", Log);
    }

    static AchievementEntry Achievement(string id)
    {
        // Achievement rows are children of achievementContainer; First throws if no row has the
        // id.
        Transform rows = Field<GameObject>(gc.achievements, "achievementContainer").transform;
        return Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).GetComponent<AchievementEntry>()).First(e => e.id == id);
    }

    [Fact]
    public void AchievementsShowProgressAndStayClaimed()
    {
        Start();
        // A saved high score of 10000 makes Score10k claimable, and shows as 10000 of the 100000
        // that Score100k needs.
        PlayerPrefs.SetInt("HighScore", 10000);
        Run("click HUD.ShowAchievements true");
        Assert.Contains("Score10k HighScore Claim 100 coins", Shown);
        Assert.Contains("Score100k HighScore 100 coins 10000 / 100000", Shown);

        // Claiming pays 100 coins. After Load the row reads Claimed and coins are still 100.
        Achievement("Score10k").Claim();
        Assert.Contains("coins 100", Shown);
        Load();
        Run("click HUD.ShowAchievements true");
        Assert.Contains("Score10k HighScore Claimed 100 coins", Shown);
        Assert.True(gc.achievements.IsAchieved("Score10k"));
        Assert.Contains("coins 100", Shown);
    }

    static int Offer(int level)
    {
        // Offers come at random, so the queuer is reopened until its private level matches the
        // wanted one.
        ItemQueuer queuer = Field<ItemQueuer>(gc.hud, "itemQueuer");
        do Run("click HUD.ShowItemQueuer"); while (Field<int>(queuer, "level") != level);
        return level;
    }

    [Fact]
    public void ItemQueuerQueuesThreeThenGivesTheStashBack()
    {
        Start(2);
        Offer(100);
        Assert.Contains("[itemQueuer] [wildcard] x 3", Shown);
        // Queuing swaps hand 2 for three wildcards. Two taps leave the third in hand, and the
        // third tap gives hand 2 back.
        Run("click ItemQueuer.QueueItem");
        Run("tap 0 0", "tap 5 5");
        Assert.Equal(100, gc.currentSpawn.level);
        Run("tap 3 3");
        Assert.Equal(2, gc.currentSpawn.level);

        // The finger comes one at a time, with its message only once; an offer not taken goes after 60 s.
        Offer(101);
        // The first finger offer also opens the Magic Hammer message box, which escape closes
        // before queuing.
        Assert.Contains("[messageBox] Magic Hammer!", Shown);
        Assert.Contains("[itemQueuer] [finger] x 1", Shown);
        Run("key escape", "click ItemQueuer.QueueItem");
        Assert.Equal(101, gc.currentSpawn.level);
        // A second finger offer opens no message box. Left alone for 61 seconds, it closes and
        // logs a fail button event.
        Offer(101);
        Assert.False(Open("messageBox"));
        Run("wait 61");
        Assert.DoesNotContain("[itemQueuer]", Shown);
        Assert.Contains("Button=fail_itemQueuer_101", Log);
    }

    [Fact]
    public void AdsFollowTheServerSettings()
    {
        Start();
        Serve();
        Load();
        // vidAds is static, so it is zeroed before this test counts its videos.
        AdController.vidAds = 0;
        Until(() => Log.Contains("Ads: banner banner-unit shown"));
        // The served settings turn on the banner and set interstitialInterval to 100.
        Assert.Equal(100, AdController.interstitialInterval);
        Run("click AdController.ShowStartAd");
        Assert.Contains("Ads: interstitial interstitial-unit shown", Log);
        // A watched commercial break pays 400 coins, and turn ads add 50 turns to the 199 left.
        Run("click AdController.ShowCommericalBreak");
        Assert.Contains("coins 400", Shown);
        Run("tap 0 0", "click AdController.ShowTurnAds");
        Assert.Contains("turns 249", Shown);
        Run("click AdController.ShowUnityAds", "click GameController.Restart");
        Assert.Contains("coins 400", Shown);
        // There are two interstitials in all, one for ShowStartAd and one for Restart. QuitDo logs
        // three watched videos.
        Assert.Equal(2, Log.Split("Ads: interstitial").Length - 1);
        Run("click GameController.QuitDo");
        Assert.Contains("vidAds=3", Log);

        // With interstitials off, the start ad and Restart ask for none.
        string settings = Path.Combine(System.AppContext.BaseDirectory, "data", "app", "puzzle_castle.php");
        string line = File.ReadAllText(settings);
        // The served settings file is shared with the other tests, so it is rewritten only for
        // this part and restored in finally.
        File.WriteAllText(settings, "1,0,100,1,0,1,1");
        try
        {
            Load();
            Until(() => Log.Contains("Ads: banner banner-unit shown"));
            Run("click AdController.ShowStartAd", "click GameController.Restart");
            // Restart still counts a game, making two, but asks for no interstitial.
            Assert.Equal(2, gc.stats.GamesCount);
            Assert.DoesNotContain("Ads: interstitial", Log);
        }
        finally
        {
            File.WriteAllText(settings, line);
        }
    }

    [Fact]
    public void WithoutTheServerOnlyInterstitialsAndNoRewardForASkippedVideo()
    {
        Start();
        // Waiting for the interstitial to load means its absence below comes from the missing
        // server settings, not from timing.
        Until(() => Field<GoogleMobileAds.Api.InterstitialAd>(gc.ads, "interstitialAd") != null);
        Run("click AdController.ShowStartAd", "click GameController.Restart");
        Assert.DoesNotContain("Ads: banner", Log);
        Assert.DoesNotContain("Ads: interstitial", Log);
        // An explicit request still shows one.
        Run("click AdController.ShowAdInterstitial");
        Assert.Contains("Ads: interstitial", Log);

        // Advertisement.result is static and is set back to Finished before asserting. A skipped
        // video pays nothing.
        Advertisement.result = ShowResult.Skipped;
        Run("click AdController.ShowCommericalBreak");
        Advertisement.result = ShowResult.Finished;
        Assert.Contains("coins 0", Shown);
    }

    [Fact]
    public void FacebookLoginShareInviteAndPhoto()
    {
        Start();
        // Logging in from the game-over panel keeps it open, with Share offered.
        Run("click GameController.GameOver", "click FBController.LoginFB");
        Assert.True(FB.IsLoggedIn);
        Assert.Contains("[gameover] 0 Log in Share", Shown);
        // Sharing for coins and inviting together raise coins to 1000 and turns to 250.
        Run("click FBController.ShareFBForCoins", "click FBController.AppInvite");
        Assert.Contains("turns 250 · score 0 · coins 1000", Shown);
        // ShareImage writes a screenshot under persistentDataPath and logs success while the panel
        // stays open.
        Run("click FBController.ShareImage");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenshot")));
        Assert.Contains("Success=share photo success", Log);
        Assert.True(Open("gameover"));
    }

    [Fact]
    public void RankingSkipsZeroScoresWithoutUsingARank()
    {
        Start();
        FB.SetScore("2", "Ann", 1000000);
        FB.SetScore("3", "Bob", 0);
        FB.SetScore("4", "Cid", -5);
        Run("click FBController.LoginFB", "click HUD.ShowFBRanking true");
        Transform rows = Field<GameObject>(gc.social, "facebookRankingContainer").transform;
        string[] ranks = Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).GetChild(2).GetComponent<UnityEngine.UI.Text>().text).ToArray();
        // Ranks must run 1, 2, 3 with no gap: Bob's zero score is skipped without taking a rank,
        // while Cid's -5 is still listed.
        Assert.Equal(Enumerable.Range(1, ranks.Length).Select(r => r.ToString()), ranks);
        Assert.Contains("1000000 Ann 1", Shown);
        Assert.DoesNotContain("Bob", Shown);
        Assert.Contains("-5 Cid", Shown);
    }

    [Fact]
    public void AnAuthErrorLogsOut()
    {
        Start();
        Run("click FBController.LoginFB", "wait 0.1");
        // Access is revoked after login, so the next score fetch fails to authenticate, which logs
        // the player out and stops posting.
        FB.Deauthorize();
        Run("click FBController.FetchTopScores");
        Assert.False(FB.IsLoggedIn);
        Assert.False(gc.social.CanPostToFB());
        Assert.Contains("Fail=fail to authenticate", Log);
    }

    [Fact]
    public void ServersAnswerThePromoAndStoreTheSharedScreenshot()
    {
        Start();
        Serve();
        Load();
        // The promo panel appears once its 8x8 picture has arrived. Closing it saves promo1 as 2.
        Until(() => Shown.Contains("[PromoLoader] [picture 8x8]"));
        Run("click PromoLoader.Close");
        Assert.Equal(2, PlayerPrefs.GetInt("promo1"));
        Assert.DoesNotContain("[PromoLoader]", Shown);

        Run("click GameController.GameOver", "click FBController.LoginFB", "click FBController.ShareFB");
        Until(() => Log.Contains("FB: shared"));
        // The uploaded file name is the text after "upload done :" up to the line end. It must not
        // hold the device id, must exist in the server's data folder and must end the shared image
        // link.
        string name = Log.Split("upload done :")[1].Split('\n')[0].Trim();
        Assert.DoesNotContain(SystemInfo.deviceUniqueIdentifier, name);
        Assert.True(File.Exists(Path.Combine(System.AppContext.BaseDirectory, "data", name)));
        Assert.Contains("with image http://www.castlegames.example/2048/2048images/" + name, Log);
        Assert.DoesNotContain("Share", Shown);
    }

    [Fact]
    public void PromoIconsCycleOpenTheirLinkAndGoWhenAllWereClicked()
    {
        Start();
        Promo promo = Object.FindObjectOfType<Promo>();
        // index is the promo on show. Clicking opens its url, sets promo_ plus that index to 1 and
        // shows the other icon: first 0 shows promo2, and first 1 gives (2 % 2) + 1 = 1, so
        // promo1.
        int first = Field<int>(promo, "index");
        Run("click Promo.GoPromo");
        Assert.Contains("Open URL: " + promo.url[first], Log);
        Assert.Equal(1, PlayerPrefs.GetInt("promo_" + first));
        Assert.Contains("[Promo] [promo" + ((first + 1) % 2 + 1) + "]", Shown);
        // Once both have been clicked, the promo object is gone within 0.1 s.
        Run("click Promo.GoPromo", "wait 0.1");
        Assert.Null(Object.FindObjectOfType<Promo>());
        Assert.Contains("Analytics: Game session=1", Log);
    }

    [Fact]
    public void GooglePlaySignsInAndSoundsFollowTheSoundSetting()
    {
        Start();
        // Start alone leaves the local user signed in.
        Assert.True(Social.localUser.authenticated);
        AudioSource audio = gc.GetComponent<AudioSource>();
        Run("click HUD.ShowOptions true");
        Assert.Equal("menuOpen", audio.played.Last().name);
        // With SoundOn false, reopening the options plays no new clip and the panel reads Sound
        // OFF.
        gc.stats.SoundOn = false;
        int played = audio.played.Count;
        Run("key escape", "click HUD.ShowOptions true");
        Assert.Equal(played, audio.played.Count);
        Assert.Contains("[options] Sound OFF", Shown);
    }
}
