/*
 * Drives the in-game UI: score, turns and coins, plus modal panels such as game over, no turns,
 * shop, options and the message box. Most Show methods share one shape: on show they activate the
 * panel, animate it in through GUIAnimSystem and play the open sound, sometimes logging a click
 * first; on hide they only animate out and play the close sound. HudDisplayed and
 * CloseOpenedWindow scan the panels in a fixed order to report or close the first active one. A
 * countdown started in Start and run down in Update decides whether game over also offers the
 * commercial button, and named coroutines auto-hide timed elements.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HUD : MonoBehaviour {

    [SerializeField]
    Text turnsLeft;

    [SerializeField]
    Text score;

    [SerializeField]
    GameObject gameover;

    [SerializeField]
    GameObject noturns;

    [SerializeField]
    GameObject turnsFromAd;

	[SerializeField]
	GameObject turnsFromShare;

	[SerializeField]
	GameObject turnsFromCoin;

	[SerializeField]
	GameObject turnsFromUnlimited;

    [SerializeField]
    GameObject tileShop;

    [SerializeField]
    GameObject messageBox;

    [SerializeField]
    GameObject options;

    [SerializeField]
    GameObject restartButton;

    [SerializeField]
    GameObject commericalButton;

    [SerializeField]
    GameObject fbranking;

	[SerializeField]
	Text soundButtonText;

	[SerializeField]
	Text musicButtonText;

    [SerializeField]
    GameObject upgradeList;

    [SerializeField]
    GameObject quitPanel;

    [SerializeField]
    GameObject achievements;

    [SerializeField]
    GameObject feedback;

    [SerializeField]
    GameObject doubleIncomeBuffButton;

    /// <summary>
    /// Set on the first ShowNoTurns so the offer labels are filled only once.
    /// </summary>
    bool noTurnsLoaded;

    [SerializeField]
    Image[] uiToUpgrade;
    [SerializeField]
    Image uiWillUpgrade;

    [SerializeField]
    Image currentItem;

    [SerializeField]
    GameObject message;

    [SerializeField]
    GameObject welcome;

    [SerializeField]
    Text nextFreeTurn;

    [SerializeField]
    Text coins;

	[SerializeField]
	GameObject shareUpsell;

	[SerializeField]
	ItemQueuer itemQueuer;

    [SerializeField]
    Text messageText;

    string messageQueue;
    /// <summary>
    /// Seconds left before game over may offer the commercial button; counts down in Update.
    /// </summary>
    float lastCommerical;

    void Start()
    {
        // Replaces any inspector-assigned messageText with the Text on the message object, which
        // ShowMessage then colours and fills.
        messageText = message.GetComponent<Text>();
        lastCommerical = 60.0f;
    }

    void Update()
    {
        // Stops decrementing once the value is at or below -1, so it rests just under -1;
        // ShowGameOver only needs it below 0. From 60 it takes just over 60 s of frames to cross
        // 0.
        if (lastCommerical > -1.0f)
        {
            lastCommerical -= Time.deltaTime;

        }
    }

    void NoTurnsInit()
    {
        noTurnsLoaded = true;
        // Labels are built from Definitions, for example 50 FREE Turns and 250 Turns / 1250 C with
        // the current values.
        turnsFromAd.GetComponentInChildren<Text>().text = Definitions.kTurnsFromAd + " FREE Turns";
		turnsFromShare.GetComponentInChildren<Text>().text = (Definitions.kTurnsFromShare) + " FREE Turns";
        turnsFromCoin.GetComponentInChildren<Text>().text = Definitions.kTurnsFromCoin + " Turns / " + Definitions.kTurnsFromCoinCost + " C";

        string strIAPItemPrice = "9.99";
        // The price text goes on the first child of turnsFromUnlimited, so that child must carry a
        // Text component.
        turnsFromUnlimited.transform.GetChild(0).GetComponent<Text>().text = strIAPItemPrice;
    }

    /// <summary>
    /// Two overloads let callers show either a number or any preformatted text in the same label.
    /// </summary>
    public void TurnsLeft(int i)
    {
        turnsLeft.text = i.ToString();
    }
    public void TurnsLeft(string i)
    {
        turnsLeft.text = i;
    }

    public void UpdateScore(int score)
    {
        this.score.text = score.ToString();
    }

    public void UpdateCoins(int coin)
    {
        coins.text = coin.ToString();
    }

    public void ShowGameOver(bool show)
    {
        if (show)
        {
            // The commercial button appears only after the countdown has gone negative, that is at
            // least 60 s after Start or after the button was last hidden.
            if (lastCommerical < 0)
            {
                ShowCommericalButton(true);
            }
			itemQueuer.HideItemQueuer();
            gameover.SetActive(true);
            gameover.GetComponent<GameOverController>().Showing();
            GUIAnimSystem.Instance.MoveIn(gameover.transform);
            SoundController.instance.PlayMenuOpen();
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(gameover.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

    IEnumerator HideCommericalButton()
    {
        // Started by name, so StopCoroutine with the same string in ShowCommericalButton can
        // cancel it.
        yield return new WaitForSeconds(90.0f);
        ShowCommericalButton(false);
    }

    public void ShowRestartButton(bool show)
    {
        if(show)
        {
            restartButton.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(restartButton.transform);
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(restartButton.transform);
        }
    }

    public void ShowDoubleIncomeBuff(bool show)
    {
        if(show)
        {
            // Only the show path logs an analytics click.
            MyAnalytics.LogClick("Enable ShowDoubleIncomeBuff");

            doubleIncomeBuffButton.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(doubleIncomeBuffButton.transform);
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(doubleIncomeBuffButton.transform);
        }
    }

    /// <summary>
    /// Shows preformatted time text for the next free turn; no formatting happens here.
    /// </summary>
    public void FreeTurnIn(string time)
    {
        nextFreeTurn.text = time;
    }

	public void ShowItemQueuer()
	{
		// Delegates to ItemQueuer, which picks a random item and starts its own 60 s timeout.
		itemQueuer.ShowItemQueuer();
	}

    public void ShowMenu(bool show)
    {
        if (show)
        {
            welcome.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(welcome.transform);
            SoundController.instance.PlayMenuOpen();
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(welcome.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

    public void ShowFeedback(bool show)
    {
        if (show)
        {
            MyAnalytics.LogClick("Show Feedback");
            feedback.SetActive(true); 
            GUIAnimSystem.Instance.MoveIn(feedback.transform);
            SoundController.instance.PlayMenuOpen();
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(feedback.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

    public void ShowOptions(bool show)
    {
        if (show)
        {
            MyAnalytics.LogClick("Show Options");
            // Refreshes the sound and music labels before the panel appears, so they match the
            // current stats.
            UpdateSoundToggleText();
            options.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(options.transform);
            SoundController.instance.PlayMenuOpen();
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(options.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

    public void ShowAchievements(bool show)
    {
        if (show)
        {
            MyAnalytics.LogClick("Show achievements");
            achievements.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(achievements.transform);
            SoundController.instance.PlayMenuOpen();
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(achievements.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

    public void UpdateSoundToggleText()
    {
        // Reads the flags from GameController.instance.stats on each call, so that instance must
        // exist.
        soundButtonText.text = "Sound " + ((GameController.instance.stats.SoundOn) ? "ON" : "OFF");
		musicButtonText.text = "Music " + ((GameController.instance.stats.MusicOn) ? "ON" : "OFF");
    }

    public void ShowTileShop(bool show)
    {
        if (show)
        {
            MyAnalytics.LogClick("Show tile shop");
            tileShop.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(tileShop.transform);
            SoundController.instance.PlayMenuOpen();
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(tileShop.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

    public void ShowFBRanking(bool show)
    {
        if(show)
        {
            MyAnalytics.LogClick("Show FB Ranking");
            fbranking.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(fbranking.transform);
            SoundController.instance.PlayMenuOpen();
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(fbranking.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

	public void ShowShareUpsell(bool show)
	{
        // The click plays on both paths, including the automatic hide from HideShareUpsell.
        SoundController.instance.PlayClick();
		if (show)
		{
			shareUpsell.SetActive(true);

			GUIAnimSystem.Instance.MoveIn(shareUpsell.transform);

			// Schedules the hide through HideShareUpsell after 60 s.
			StartCoroutine("HideShareUpsell");
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(shareUpsell.transform);
		}
	}

	IEnumerator HideShareUpsell()
	{
		yield return new WaitForSeconds(60.0f);
		ShowShareUpsell(false);
	}

    public void ShowMessageBox(string message = "")
    {
        // An empty message means hide, which is how both the default argument and
        // CloseOpenedWindow close the box. The argument must not be null, since Length is read
        // directly.
        if(message.Length > 0)
        {
            messageBox.SetActive(true);
            messageBox.GetComponentInChildren<Text>().text = message;
            GUIAnimSystem.Instance.MoveIn(messageBox.transform);
            SoundController.instance.PlayMenuOpen();
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(messageBox.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

    public void ShowNoTurns(bool show)
    {
        if(show)
        {
            // Showing an already active panel is ignored, so repeated calls do not replay the
            // animation or sound.
            if(!noturns.activeInHierarchy)
            {
                noturns.SetActive(true);
                if (!noTurnsLoaded)
                {
                    NoTurnsInit();
                }

                // NoTurnsOptions has an empty body, so only the one-time label setup affects the
                // panel.
                NoTurnsOptions();
                
                GUIAnimSystem.Instance.MoveIn(noturns.transform);
                SoundController.instance.PlayMenuOpen();
            }
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(noturns.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

    public void ShowUpgradeList(bool show)
    {
        if (show)
        {
            MyAnalytics.LogClick("Show Upgrade List");
            upgradeList.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(upgradeList.transform);
            SoundController.instance.PlayMenuOpen();
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(upgradeList.transform);
            SoundController.instance.PlayMenuClose();
        }
    }

	public void ShowQuitPanel(bool show)
	{
		if (show)
		{
            quitPanel.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(quitPanel.transform);
            SoundController.instance.PlayMenuOpen();
		}
		else
		{
            GUIAnimSystem.Instance.MoveOut(quitPanel.transform);
            SoundController.instance.PlayMenuClose();
		}
	}

    public bool UIActive()
    {
        // True when any panel checked by HudDisplayed is active. The welcome screen, message
        // toast, share upsell and the buttons are not part of that check.
        return HudDisplayed() != null;
    }

    /// <summary>
    /// Showing starts the 90 s auto-hide anew. Hiding resets the availability countdown to 60 s.
    /// </summary>
    public void ShowCommericalButton(bool show)
    {
        if(show)
        {
            commericalButton.SetActive(true);
            // Passes false as the second MoveIn argument, as ShowMessage does for its toast,
            // unlike the panels, which use the one-argument form.
            GUIAnimSystem.Instance.MoveIn(commericalButton.transform, false);
            StopCoroutine("HideCommericalButton");
            StartCoroutine("HideCommericalButton");
        }
        else
        {
            GUIAnimSystem.Instance.MoveOut(commericalButton.transform, false);
            lastCommerical = 60.0f;
        }
    }

    /// <summary>
    /// Checks panels in a fixed priority and returns the first active one, or null. Here fbranking
    /// is checked before upgradeList, while CloseOpenedWindow checks them the other way round.
    /// </summary>
    public GameObject HudDisplayed()
    {
        if(gameover.activeInHierarchy)
        {
            return gameover;
        }
        if (noturns.activeInHierarchy)
        {
            return noturns;
        }
        if (tileShop.activeInHierarchy)
        {
            return tileShop;
        }
        if (messageBox.activeInHierarchy)
        {
            return messageBox;
        }

        if (options.activeInHierarchy)
        {
            return options;
        }
        if (fbranking.activeInHierarchy)
        {
            return fbranking;
        }

        if (upgradeList.activeInHierarchy)
        {
            return upgradeList;
        }
        if(quitPanel.activeInHierarchy)
        {
            return quitPanel;
        }
        if(achievements.activeInHierarchy)
        {
            return achievements;
        }
        if(feedback.activeInHierarchy)
        {
            return feedback;
        }
        return null;
    }
    
    /// <summary>
    /// Closes at most one panel per call, the first active one in its order, so a caller wanting
    /// all of them closed must call again.
    /// </summary>
    public void CloseOpenedWindow()
    {
        if (gameover.activeInHierarchy)
        {
            ShowGameOver(false);
            // Leaving game over this way also brings the restart button in.
            ShowRestartButton(true);
        }
        else if (noturns.activeInHierarchy)
        {
            ShowNoTurns(false);
        }
        else if (tileShop.activeInHierarchy)
        {
            ShowTileShop(false);
        }
        else if (messageBox.activeInHierarchy)
        {
            // An empty string is ShowMessageBox's hide signal.
            ShowMessageBox(string.Empty);
        }
        else if (options.activeInHierarchy)
        {
            ShowOptions(false);
        }
        else if (upgradeList.activeInHierarchy)
        {
            ShowUpgradeList(false);
        }
        else if (fbranking.activeInHierarchy)
        {
            ShowFBRanking(false);
        }
        else if (quitPanel.activeInHierarchy)
        {
            ShowQuitPanel(false);
        }
        else if (achievements.activeInHierarchy)
        {
            ShowAchievements(false);
        }
        else if (feedback.activeInHierarchy)
        {
            ShowFeedback(false);
        }
    }

    void NoTurnsOptions()
    {
    }

    public void UpdateCurrentItem(Sprite img)
    {
        // Sets the preview sprite only; all other state of the image is left as it is.
        currentItem.sprite = img;
    }

    public void ShowMessage(Color color, string msg = "")
    {
        // Cancelling the pending HideMessage gives the new text a full 1.75 s before it slides
        // out.
        StopCoroutine("HideMessage");
        messageText.color = color;
        messageText.text = msg;
        message.SetActive(true);
        GUIAnimSystem.Instance.MoveIn(message.transform, false);
        StartCoroutine("HideMessage");
    }

    public void SetGameoverActive(bool active)
    {
        // Toggles the panel directly, without the animation or sounds of ShowGameOver.
        gameover.SetActive(active);
    }

    public void ShowMessage(string msg = "")
    {
        ShowMessage(Color.white, msg);
    }

    public void LoggedInFB()
    {
        // These three methods forward to the GameOverController on the game over panel, which must
        // carry that component.
        gameover.GetComponent<GameOverController>().ShowShare();
    }

    public void HideShare()
    {
        gameover.GetComponent<GameOverController>().HideShare();
    }

    public void HideRequestPostPermission()
    {
        gameover.GetComponent<GameOverController>().HideRequestPermission();
    }

    /// <summary>
    /// Started by name so ShowMessage can cancel it with StopCoroutine of the same string.
    /// </summary>
    IEnumerator HideMessage()
    {
        yield return new WaitForSeconds(1.75f);
        GUIAnimSystem.Instance.MoveOut(message.transform, false);
        yield return null;
    }
    
    /// <summary>
    /// Only show=true does anything. With both sprites, every uiToUpgrade image gets from and
    /// uiWillUpgrade gets to before their parent animates in. With from set but to missing, it
    /// returns unchanged. With no from, the parent animates out.
    /// </summary>
    public void ShowUpgradeDisplay(bool show, Sprite from = null, Sprite to = null)
    {
        if (show)
        {
            if (from)
            {
                if (!to)
                {
                    return;
                }
                foreach (Image image in uiToUpgrade)
                {
                    image.sprite = from;
                }
                uiWillUpgrade.sprite = to;
                GUIAnimSystem.Instance.MoveIn(uiWillUpgrade.transform.parent, true);
            }
            else
            {
                GUIAnimSystem.Instance.MoveOut(uiWillUpgrade.transform.parent, true);
            }
        }
    }
}
