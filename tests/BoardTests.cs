/*
 * Drives the game scene through Play's helpers and checks the board rules against the screen text,
 * the saved PlayerPrefs and the controller's stats. Each test begins with Start, which writes a
 * saved board and hand to a fresh data folder and loads them, so no test depends on another. Board
 * strings list the top row first, so Row(0) reads the last string given, and tap x y acts on the
 * cell that Level(x, y) reads.
 */
using UnityEngine;
using Xunit;
using static Play;

// The board's jobs: new game, placing, upgrades, wildcard, bulldozer, finger, chests, units, turns, game over.
public class BoardTests
{
    [Fact]
    public void NewGameThenContinueRestoresBoardAndHand()
    {
        // No rows are given, so no Tiles are saved and the fresh folder yields a new game: 200
        // turns, an empty board and hand 2.
        Start(hand: 2);
        Assert.Contains("turns 200 · score 0 · coins 0", Shown);
        Assert.Equal("0 0 0 0 0 0", Row(0));
        Assert.Equal(2, gc.currentSpawn.level);
        Assert.True(gc.currentSpawn.gameObject.activeSelf);

        Run("tap 0 0");
        // The hand drawn after placing is kept before Load reloads the scene from saved data. The
        // continued game must show the same tile, hand, turns and score.
        int next = gc.currentSpawn.level;
        Load();
        Assert.Equal(2, Level(0, 0));
        Assert.Equal(next, gc.currentSpawn.level);
        Assert.Contains("turns 199 · score 30", Shown);
    }

    [Fact]
    public void PlacingSpendsATurnScoresAndMovesTheHandOn()
    {
        Start(hand: 1);
        Run("tap 2 3");
        Assert.Equal(1, Level(2, 3));
        Assert.Contains("turns 199 · score 10", Shown);
        // After placing at (2, 3) the hand moves on to the next free cell, (3, 3), at z = -1 in
        // front of the board.
        Assert.Equal(new Vector3(3, 3, -1), gc.currentSpawn.transform.position);
        // The new hand and the tile are saved at once, and Tiles is a comma list indexed by
        // GetIndexFromPos.
        Assert.Equal(gc.currentSpawn.level, PlayerPrefs.GetInt("Placeholder"));
        Assert.Equal("1", PlayerPrefs.GetString("Tiles").Split(',')[gc.grid.GetIndexFromPos(2, 3)]);
    }

    [Fact]
    public void ThreeAlikeUpgradeAndChainWithAPreviewWhileDragging()
    {
        Start(1, ". . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", ". . . 2 . .", "1 1 . 2 . .");
        // Pressing on (2, 0) previews the merge with the 1s at (0, 0) and (1, 0) without placing
        // anything, and marks the joined cells with an asterisk.
        Run("press 2 0");
        Assert.Contains("[upgrade] [b1] [b1] [b1] [b2]", Shown);
        Assert.Contains("0 | b1*  b1*", Shown);
        Assert.Contains("cursor at (2.00", Shown);
        // (4, 0) touches no matching item, so the preview is dropped; moving back brings it back
        // before release.
        Run("move 4 0");
        Assert.DoesNotContain("[upgrade]", Shown);
        Run("move 2 0");

        // Release places and chains: the new 2 joins the 2s at (3, 0) and (3, 1) into a 3 at (2,
        // 0) and clears both.
        Run("release");
        Assert.DoesNotContain("[upgrade]", Shown);
        Assert.DoesNotContain("*", Shown);
        Assert.Equal("0 0 3 0 0 0", Row(0));
        Assert.Equal(0, Level(3, 1));
        Assert.Contains("score 130", Shown);
    }

    [Fact]
    public void UpgradeRules()
    {
        // Four joined make a bonus building and count as a merge of four.
        Start(1, ". . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", "1 . . . . .", "1 1 . . . .");
        // The placed 1 at (1, 1) joins (0, 1), (0, 0) and (1, 0). The result shows as B2.
        Run("tap 1 1");
        Assert.Equal(2, Level(1, 1));
        Assert.True(Cell(1, 1).IsBonus());
        Assert.Contains(" B2 ", Shown);
        Assert.Equal(1, gc.stats.More4);

        // Junk 41 upgrades into the best chest; the top building does not upgrade.
        Start(41, ". . . . . .", ". . . . . .", ". . . . . .", "8 8 . . . .", ". . . . . .", "41 41 . . . .");
        // A third 41 beside the two at (0, 0) and (1, 0) gives 25, the chest that
        // ChestsOpenForCoins opens for 2500 coins.
        Run("tap 2 0");
        Assert.Equal("0 0 25 0 0 0", Row(0));
        Hand(8);
        Run("tap 2 2");
        Assert.Equal("8 8 8 0 0 0", Row(2));
    }

    [Fact]
    public void WildcardTakesTheHighestLevelThatUpgradesOrBecomesRubble()
    {
        Start(100, "41 41 . . . .", ". . . . . .", ". . . . . .", ". . . . . .", ". . . 3 . .", "2 2 . 3 . .");
        // With 2s and 3s beside (2, 0), the wildcard becomes 3, the higher level that can join
        // three. The 3s at (3, 0) and (3, 1) then merge with it into the 4.
        Run("tap 2 0");
        Assert.Equal("2 2 4 0 0 0", Row(0));
        Hand(100);
        // Beside two 41s, the preview shows the wildcard as j41 joining into the e25 chest.
        Run("press 2 5");
        Assert.Contains("[upgrade] [j41] [j41] [j41] [e25]", Shown);
        Run("release");
        Assert.Equal("0 0 25 0 0 0", Row(5));
        Hand(100);
        // (5, 5) has no neighbour, so nothing upgrades and the wildcard lands as 40.
        Run("tap 5 5");
        Assert.Equal(40, Level(5, 5));
        Assert.Equal(3, gc.stats.Wildcard);
    }

    [Fact]
    public void BulldozerRemovesBuriesOrOpensJunkAndCountsNuke()
    {
        Start(99, ". . . . . .", ". . . . . .", ". . . . . .", ". . 21 . . .", "1 . 21 . 1 .", "3 1 20 1 41 1");
        // Bulldozing the 20 at (2, 0) leaves a 22 there, clears the 21 at (2, 1) and scores 40.
        Run("tap 2 0");
        Assert.Equal("3 1 22 1 41 1", Row(0));
        Assert.Equal(0, Level(2, 1));
        Assert.Contains("score 40", Shown);
        Hand(99);
        Run("tap 0 0");
        Assert.Equal(0, Level(0, 0));
        Hand(99);
        // The junk 41 at (4, 0) opens into 24; the three uses cost three turns and count three
        // Nuke.
        Run("tap 4 0");
        Assert.Equal(24, Level(4, 0));
        Assert.Equal(3, gc.stats.Nuke);
        Assert.Contains("turns 197", Shown);

        // On a free cell it cannot act; a plain item cannot go on a built cell. Neither spends a turn.
        Hand(99);
        // (5, 5) is empty and hand 2 cannot go on the 1 at (1, 0), so both cells keep their levels
        // and turns stay at 197.
        Run("tap 5 5");
        Hand(2);
        Run("tap 1 0");
        Assert.Contains("turns 197", Shown);
        Assert.Equal(0, Level(5, 5));
        Assert.Equal(1, Level(1, 0));
    }

    [Fact]
    public void MagicFingerLiftsAnItemWithoutSpendingATurn()
    {
        Start(101, ". . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", ". 5 . . . .", ". . . . . .");
        // The finger lifts the 5 from (1, 1) into the hand at no cost; only placing it again at
        // (4, 4) spends a turn.
        Run("tap 1 1");
        Assert.Equal(0, Level(1, 1));
        Assert.Equal(5, gc.currentSpawn.level);
        Assert.Contains("turns 200", Shown);
        Run("tap 4 4");
        Assert.Equal(5, Level(4, 4));
        Assert.Contains("turns 199", Shown);
    }

    [Fact]
    public void ChestsOpenForCoins()
    {
        Start(1, ". . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", "24 . 25 . . .");
        // Tapping a chest with a plain item in hand opens it instead of placing: 24 pays 500 coins
        // and 25 a further 2500, which leaves row 0 empty.
        Run("tap 0 0");
        Assert.Contains("coins 500", Shown);
        Assert.Contains("message: 500 Coins!", Shown);
        Run("tap 2 0");
        Assert.Contains("coins 3000", Shown);
        Assert.Equal("0 0 0 0 0 0", Row(0));
        Assert.Equal(1, gc.stats.TreasureL2);
    }

    [Fact]
    public void UnitsWanderAndTrappedOnesBecomeGravesThatUpgrade()
    {
        Start(1, "20 . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", "21 . . . . .", "20 21 . . . .");
        // The placement lets units move, and the unit at (0, 5) steps to either free neighbour.
        // The one at (0, 0), shut in by the edges and the 21s at (1, 0) and (0, 1), is trapped:
        // with them it becomes the 22 at (0, 0), and (0, 1) is cleared.
        Run("tap 4 4");
        Assert.Equal(0, Level(0, 5));
        Assert.True(Level(1, 5) == 20 || Level(0, 4) == 20);
        Assert.Equal("22 0 0 0 0 0", Row(0));
        Assert.Equal(0, Level(0, 1));
        Assert.Equal(1, gc.stats.EnemyCount);
    }

    [Fact]
    public void TrappedUnitRules()
    {
        // A placed unit is trapped at once with the units joined to it; a group with a free cell is not.
        Start(20, ". . . . . .", ". . . . . .", ". . . . . .", "1 3 . . . .", "20 2 . . . .", ". 4 . . . .");
        // The placed 20 joins the 20 at (0, 1). Every cell around the pair is built, so both
        // become 21 and EnemyCount counts two.
        Run("tap 0 0");
        Assert.Equal("21 4 0 0 0 0", Row(0));
        Assert.Equal(21, Level(0, 1));
        Assert.Equal(2, gc.stats.EnemyCount);

        Start(20, ". . . . . .", ". . . . . .", ". . . . . .", ". 3 . . . .", "20 2 . . . .", ". 4 . . . .");
        // (0, 2) is free here, so the pair is not trapped and nothing is counted.
        Run("tap 0 0");
        Assert.Equal(0, gc.stats.EnemyCount);
    }

    [Fact]
    public void WithoutTurnsATouchOnlyOffersTurnsAndFreeTurnsComeBack()
    {
        Start(1);
        // One saved turn is left. Placing spends it and starts the 59-second countdown to a free
        // turn.
        PlayerPrefs.SetInt("TurnsLeft", 1);
        Load();
        Run("tap 0 0");
        Assert.Contains("turns 0 · score 10 · coins 0 · free turn in 0:59", Shown);
        // With no turns, a tap places nothing and opens the noturns offers.
        Run("tap 1 1");
        Assert.Equal(0, Level(1, 1));
        Assert.True(Open("noturns"));
        Assert.Contains("[noturns] 50 FREE Turns 300 FREE Turns 250 Turns / 1250 C 9.99", Shown);
        // After the panel is closed, 60 seconds of game time return one turn.
        Run("key escape", "wait 60");
        Assert.Contains("turns 1 ·", Shown);
    }

    [Fact]
    public void NextFreeCellWrapsAroundTheBoard()
    {
        Start(1, "40 40 40 40 . .", "40 40 40 40 40 40", "40 40 40 40 40 40", "40 40 40 40 40 40", "40 40 40 40 40 40", "40 . 40 40 40 40");
        // Free cells are (4, 5), (5, 5) and (1, 0). After filling (5, 5) the hand goes to (1, 0),
        // not (4, 5), so the search carries on past the last cell and wraps to the start.
        Run("tap 5 5");
        Assert.Equal(new Vector3(1, 0, -1), gc.currentSpawn.transform.position);
    }

    [Fact]
    public void AFullBoardEndsTheGameAndRestartBeginsAFreshOne()
    {
        Start(1, "40 40 40 40 40 .", "40 40 40 40 40 40", "40 40 40 40 40 40", "40 40 40 40 40 40", "40 40 40 40 40 40", "40 40 40 40 40 40");
        // Logging in first makes the game-over panel offer Share. Filling the only free cell ends
        // the game at score 10.
        Run("click FBController.LoginFB", "tap 5 5");
        Assert.Equal(Definitions.GameStates.gameover, gc.currentState);
        Assert.Contains("[gameover] 10 Log in Share", Shown);
        // Posting adds exactly one 10-point entry for the player and records a best of 10 points
        // over 1 turn.
        Run("click FBController.PostPermission");
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(Shown, "10 Player"));
        Assert.Equal(10, Social.bestScores["high_score"]);
        Assert.Equal(1, Social.bestScores["high_turns"]);

        // Restart plus one second of game time gives a playing board that is not over. The
        // finished game is counted and the hand shows again.
        Run("click GameController.Restart", "wait 1");
        Assert.Equal(Definitions.GameStates.playing, gc.currentState);
        Assert.DoesNotContain("[gameover]", Shown);
        Assert.Contains("score 0", Shown);
        Assert.False(gc.grid.CheckGameOver());
        Assert.Equal(1, gc.stats.GamesCount);
        Assert.True(gc.currentSpawn.gameObject.activeSelf);
    }
}
