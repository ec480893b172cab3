/*
 * Drives one row of the achievements list. Once the shared Achievements, stats and HUD objects
 * exist, each enable shows the row as claimed, claimable or in progress with a counter. Claiming
 * marks the id as achieved in the save, pays the coins and locks the button. Achievements fills
 * id, type, requirement and reward before it calls Setup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class AchievementEntry : MonoBehaviour {

    public Image icon;
    public Text title;
    public Text desc;
    public int coins;
    public string id;
    public string type;
    public int requirement;

    public Button claim;
    [SerializeField] private Text rewards;
    [SerializeField] private Text buttonText;
    [SerializeField] private Slider slider;
    [SerializeField] private Text counterText;

    bool loaded;
    Achievements achievements;
    StatsController stats;
    HUD hud;

    void Awake() {

        StartCoroutine("Init");
    }
    IEnumerator Init() {
        // Polls once per frame until the achievements object is assigned. OnEnable does nothing
        // before that, so a row enabled earlier shows no progress until it is enabled again.
        while(true) {
            if (GameController.instance.achievements){
                achievements = GameController.instance.achievements;
                stats = GameController.instance.stats;
                hud = GameController.instance.hud;
                break;
            }
            yield return null;
        }
        loaded = true;
    }

    public void Claim() {
        // The id is saved first. The sound, message, coins and analytics event follow, and the
        // event name is type and requirement joined by an underscore.
        achievements.SaveAchievements(id);
        SoundController.instance.PlaySweet();
        hud.ShowMessage(coins + " Coins!");
        stats.AddCoins(coins);
        MyAnalytics.LogAchievementClaim(type + "_"+requirement);
        SetClaimed();
    }

    public void Setup() {
        slider.maxValue = requirement;
    }

    void OnEnable() {
        if (loaded) {
            if (id.Length > 0){
                // A claimed entry locks its button and gets the Claimed label.
                if (achievements.IsAchieved(id)) {
                    SetClaimed();
                    slider.gameObject.SetActive(false);
                }
                else if (type == "HighestTurnCount" || type == "HighScore" || type == "GamesCount" || type == "Shopped" ||
                         type == "ThunderHit" || type == "Bush" || type == "Nuke" || type == "Wildcard" ||
                         type == "More4" || type == "More5" || type == "More6" || type == "More7" || type == "More8" ||
                         type == "TreasureL2" || type == "TreasureL1" || type == "EnemyCount") {
                    // Reads the stats property whose name equals type by reflection, so each
                    // listed type must match an int property on StatsController. For example, a
                    // requirement of 50 and a value of 30 show the slider at 30 with the text 30 /
                    // 50 and hide the button.
                    int value = (int)stats.GetType().GetProperty(type).GetValue(stats, null);
                    if (value >= requirement) {
                        slider.gameObject.SetActive(false);
                        SetCanClaim(true);
                    }
                    else {
                        slider.gameObject.SetActive(true);
                        slider.value = value;
                        counterText.text = value + " / " + requirement;
                        SetCanClaim(false);
                    }
                }
            }
        }
    }

    public void SetReward(int coins) {
        this.coins = coins;
        rewards.text = coins + " coins";
    }

    public void SetCanClaim(bool can) {
        if (can) {
            claim.gameObject.SetActive(true);
            claim.interactable = true;
            buttonText.text = "Claim";
        }else {
            claim.gameObject.SetActive(false);
        }
    }

    public void SetClaimed() {
        claim.interactable = false;
        buttonText.text = "Claimed";
    }




}
