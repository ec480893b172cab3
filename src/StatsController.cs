/*
 * The four running values live in fields. Awake loads them from PlayerPrefs, and only Save writes
 * them back. Each lifetime counter and setting is a property that reads and writes its key on
 * every access, so an increment such as ThunderHit++ is a read followed by a write. Awake takes
 * the HUD from the same GameObject. The board is kept as a comma-separated string of levels and
 * the spawn item as one integer, each under its own key.
 */
using UnityEngine;

/// <summary>
/// Score, coins and turns of the game, and the lifetime counters. Each counter is kept in PlayerPrefs
/// under its own name, which is also the type AchievementEntry reads by reflection. Every change shows
/// on the HUD. Below kMaxTurnsRegen turns, a free turn comes back every kFreeTurnRegenSpeed seconds.
/// </summary>
public class StatsController : MonoBehaviour
{
    /// <summary>
    /// AddScore changes this without saving, so it reaches PlayerPrefs on the next Save.
    /// </summary>
    public int score;
    public int coins;
    public int turnsUsed;

    /// <summary>
    /// GateDamaged clamps this at zero, and GrantTurns has no cap. Going past kMaxTurnsRegen only
    /// stops the regeneration timer.
    /// </summary>
    int turnsLeft;
    /// <summary>
    /// Seconds until the next free turn. It is refilled whenever it runs out or turns reach
    /// kMaxTurnsRegen.
    /// </summary>
    float freeTurnIn = Definitions.kFreeTurnRegenSpeed;
    HUD hud;

    /// <summary>
    /// A missing key reads as 0, so a fresh install starts every counter at zero.
    /// </summary>
    public int HighestTurnCount { get { return PlayerPrefs.GetInt("HighestTurnCount"); } set { PlayerPrefs.SetInt("HighestTurnCount", value); } }
    public int HighScore { get { return PlayerPrefs.GetInt("HighScore"); } set { PlayerPrefs.SetInt("HighScore", value); } }
    public int GamesCount { get { return PlayerPrefs.GetInt("GamesCount"); } set { PlayerPrefs.SetInt("GamesCount", value); } }
    public int Shopped { get { return PlayerPrefs.GetInt("Shopped"); } set { PlayerPrefs.SetInt("Shopped", value); } }
    public int ThunderHit { get { return PlayerPrefs.GetInt("ThunderHit"); } set { PlayerPrefs.SetInt("ThunderHit", value); } }
    public int Bush { get { return PlayerPrefs.GetInt("Bush"); } set { PlayerPrefs.SetInt("Bush", value); } }
    public int Nuke { get { return PlayerPrefs.GetInt("Nuke"); } set { PlayerPrefs.SetInt("Nuke", value); } }
    public int Wildcard { get { return PlayerPrefs.GetInt("Wildcard"); } set { PlayerPrefs.SetInt("Wildcard", value); } }
    public int More4 { get { return PlayerPrefs.GetInt("More4"); } set { PlayerPrefs.SetInt("More4", value); } }
    public int More5 { get { return PlayerPrefs.GetInt("More5"); } set { PlayerPrefs.SetInt("More5", value); } }
    public int More6 { get { return PlayerPrefs.GetInt("More6"); } set { PlayerPrefs.SetInt("More6", value); } }
    public int More7 { get { return PlayerPrefs.GetInt("More7"); } set { PlayerPrefs.SetInt("More7", value); } }
    public int More8 { get { return PlayerPrefs.GetInt("More8"); } set { PlayerPrefs.SetInt("More8", value); } }
    public int TreasureL1 { get { return PlayerPrefs.GetInt("TreasureL1"); } set { PlayerPrefs.SetInt("TreasureL1", value); } }
    public int TreasureL2 { get { return PlayerPrefs.GetInt("TreasureL2"); } set { PlayerPrefs.SetInt("TreasureL2", value); } }
    public int EnemyCount { get { return PlayerPrefs.GetInt("EnemyCount"); } set { PlayerPrefs.SetInt("EnemyCount", value); } }
    public int AdsViewed { get { return PlayerPrefs.GetInt("AdsViewed"); } set { PlayerPrefs.SetInt("AdsViewed", value); } }

    /// <summary>
    /// These three default to on (1) when their key was never written.
    /// </summary>
    public bool SoundOn { get { return PlayerPrefs.GetInt("SoundOn", 1) == 1; } set { PlayerPrefs.SetInt("SoundOn", value ? 1 : 0); } }
    public bool MusicOn { get { return PlayerPrefs.GetInt("MusicOn", 1) == 1; } set { PlayerPrefs.SetInt("MusicOn", value ? 1 : 0); } }
    public bool HasAds { get { return PlayerPrefs.GetInt("HasAds", 1) == 1; } set { PlayerPrefs.SetInt("HasAds", value ? 1 : 0); } }

    void Awake()
    {
        hud = GetComponent<HUD>();
        score = PlayerPrefs.GetInt("Score");
        coins = PlayerPrefs.GetInt("Coins");
        turnsUsed = PlayerPrefs.GetInt("TurnsUsed");
        // A first run, with no saved key, starts with kInitialTurns turns.
        turnsLeft = PlayerPrefs.GetInt("TurnsLeft", Definitions.kInitialTurns);
        hud.UpdateScore(score);
        hud.UpdateCoins(coins);
        hud.TurnsLeft(turnsLeft);
    }

    void Update()
    {
        // At or above the cap the timer is held full and the label blanked, so the countdown
        // starts from a full kFreeTurnRegenSpeed once turns drop below it.
        if (turnsLeft >= Definitions.kMaxTurnsRegen)
        {
            freeTurnIn = Definitions.kFreeTurnRegenSpeed;
            hud.FreeTurnIn("");
            return;
        }
        freeTurnIn -= Time.deltaTime;
        if (freeTurnIn <= 0)
        {
            freeTurnIn = Definitions.kFreeTurnRegenSpeed;
            GrantTurns(1);
        }
        // CeilToInt keeps the label from reading 0:00 before the turn arrives. For example, 75.2 s
        // left rounds to 76 and shows 1:16.
        int seconds = Mathf.CeilToInt(freeTurnIn);
        hud.FreeTurnIn(seconds / 60 + ":" + (seconds % 60).ToString("00"));
    }

    public bool HasTurns()
    {
        return turnsLeft > 0;
    }

    /// <summary>
    /// used spends one turn; either way the HUD shows the turns left.
    /// </summary>
    public void UpdateTurnsLeft(bool used)
    {
        if (used)
        {
            turnsLeft--;
            turnsUsed++;
            // The record compares turns used in the current run, which ResetTurnsUsed sets back to
            // 0.
            if (turnsUsed > HighestTurnCount)
            {
                HighestTurnCount = turnsUsed;
            }
        }
        hud.TurnsLeft(turnsLeft);
    }

    public void GrantTurns(int turns)
    {
        turnsLeft += turns;
        hud.TurnsLeft(turnsLeft);
        Save();
    }

    public void ResetTurnsUsed()
    {
        turnsUsed = 0;
    }

    public void AddCoins(int amount)
    {
        coins += amount;
        hud.UpdateCoins(coins);
        Save();
    }

    public void AddScore(int points)
    {
        score += points;
        // HighScore's setter writes PlayerPrefs at once, but the running score waits for the next
        // Save.
        if (score > HighScore)
        {
            HighScore = score;
        }
        hud.UpdateScore(score);
    }

    /// <summary>
    /// The army at the gate costs dmg turns.
    /// </summary>
    public void GateDamaged(int dmg)
    {
        // For example, 3 turns left and 5 damage give 0 rather than −2.
        turnsLeft = Mathf.Max(0, turnsLeft - dmg);
        hud.TurnsLeft(turnsLeft);
        hud.ShowMessage("The army hits the gate! -" + dmg + " turns");
        Save();
    }

    public void SavePlacehold(int level)
    {
        PlayerPrefs.SetInt("Placeholder", level);
    }

    /// <summary>
    /// -1 when no item was saved.
    /// </summary>
    public int LoadPlaceholder()
    {
        return PlayerPrefs.GetInt("Placeholder", -1);
    }

    public void SaveTiles(Element[] tiles)
    {
        string[] levels = new string[tiles.Length];
        for (int i = 0; i < tiles.Length; i++)
        {
            levels[i] = tiles[i].level.ToString();
        }
        // For example, three tiles of levels 0, 2 and 5 become "0,2,5".
        PlayerPrefs.SetString("Tiles", string.Join(",", levels));
    }

    /// <summary>
    /// The saved levels in tile index order, or null when no board was saved.
    /// </summary>
    public int[] LoadTileData()
    {
        string tiles = PlayerPrefs.GetString("Tiles");
        // GetString returns an empty string for a missing key, which here means no saved board.
        if (tiles.Length == 0)
        {
            return null;
        }
        // int.Parse throws on any entry that is not a number.
        return System.Array.ConvertAll(tiles.Split(','), int.Parse);
    }

    public void Save()
    {
        PlayerPrefs.SetInt("Score", score);
        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.SetInt("TurnsLeft", turnsLeft);
        PlayerPrefs.SetInt("TurnsUsed", turnsUsed);
        // PlayerPrefs.Save writes every pending key to disk, including counters and tiles set
        // since the last call.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A new game: the score starts again, and the new board is saved.
    /// </summary>
    public void Reset()
    {
        score = 0;
        hud.UpdateScore(score);
        // The grid must already hold the new board, or the old layout is saved.
        SaveTiles(GameController.instance.grid.tiles);
        Save();
    }
}
