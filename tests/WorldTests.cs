/*
 * Checks what moves around the board: the first-run tutorial, weather and thunder, armies marching
 * on the gate, walking citizens, floating texts, the cursor and clouds, and the separate board
 * prototype scene. Most tests use Play's saved-board setup and taps. The last test loads its own
 * scene and sends pointer events straight to tiles found by name.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// The tutorial, weather, the army, the living scenery and the board prototype scene.
public class WorldTests
{
    [Fact]
    public void TutorialAsksForThreeHousesOnTheFirstRun()
    {
        Start();
        // Clearing TutorialDone after Start and then reloading begins the tutorial.
        PlayerPrefs.SetInt("TutorialDone", 0);
        Load();
        Assert.Equal(Definitions.GameStates.tutorial, gc.currentState);
        // Only the cell the tutorial asks for takes a house, so a tap on (4, 4) places nothing.
        Run("tap 4 4");
        Assert.Equal(0, Level(4, 4));
        Assert.Contains("message: Place a house on cell 1,2", Shown);
        // Dragging from (1, 2) off the board to (9, 9) and releasing places nothing. The three
        // taps then build houses that join into the 2 at (2, 2), which ends the tutorial and saves
        // it as done.
        Run("press 1 2", "move 9 9", "release");
        Run("tap 1 2", "tap 3 2", "tap 2 2");
        Assert.Equal("0 0 2 0 0 0", Row(2));
        Assert.Equal(Definitions.GameStates.playing, gc.currentState);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialDone"));
        Load();
        Assert.Contains("score 60", Shown);
    }

    [Fact]
    public void WeatherShowsRainOrSnowAndThunderRuinsABuilding()
    {
        string built = "8 8 8 8 8 8";
        // Every row but the top one is full of 8s, giving thunder many buildings to hit.
        Start(1, ". . . . . .", built, built, built, built, built);
        WeatherController weather = gc.GetComponent<WeatherController>();
        bool overlay = false;
        // For up to 300 turns, a 1 is placed at (0, 5) and then bulldozed, so the board never
        // fills, until thunder strikes. Any rain or snow renderer with alpha above 0 counts as
        // weather shown.
        for (int turn = 0; turn < 300 && gc.stats.ThunderHit == 0; turn++)
        {
            Hand(turn % 2 == 0 ? 1 : 99);
            Run("tap 0 5");
            foreach (string sky in new[] { "rain", "snow" })
            {
                overlay |= Field<SpriteRenderer[]>(Field<FadeMe>(weather, sky), "renderer")[0].color.a > 0;
            }
        }
        Assert.True(overlay);
        Assert.Equal(1, gc.stats.ThunderHit);
        Assert.Contains(" j40 ", Shown);
        Assert.Contains("message: Thunder struck a building!", Shown);
    }

    static ArmyController Army => Object.FindObjectOfType<ArmyController>();

    [Fact]
    public void AnArmyMarchesOnTheGateAndArchersKillIt()
    {
        Start(1, ". . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", "4 4 4 4 4 .");
        // With turnsPerArmy at 1, the first placement sends an army.
        Scene.Set(gc.spawn, "turnsPerArmy", 1);
        Run("tap 0 5");
        Assert.Contains("message: An army is marching on the gate!", Shown);
        Assert.Contains("army at (2.50, 8.75, 0.00): soldier soldier soldier", Shown);
        // Turns 2 to 5 fill (2, 5) to (5, 5), and turns 6 to 9 fill (0, 3) to (3, 3). After them
        // the army is 0.8 lower and down to 5 hp.
        for (int turn = 2; turn <= 9; turn++)
        {
            Hand(1);
            Run("tap " + (turn % 6) + " " + (turn < 6 ? 5 : 3));
        }
        Assert.Contains("army at (2.50, 7.95, 0.00)", Shown);
        Assert.Equal(5, Field<int>(Army, "hp"));
        // One more placement and three seconds remove the army. The next placement sends a new one
        // from the start point with 10 hp.
        Run("tap 5 3");
        Run("wait 3");
        Assert.Null(Army);
        Hand(1);
        Run("tap 5 4");
        Assert.Contains("army at (2.50, 8.75, 0.00): soldier soldier soldier", Shown);
        Assert.Equal(10, Field<int>(Army, "hp"));
    }

    [Fact]
    public void AnArmyAtTheGateCostsTurns()
    {
        Start(1);
        Scene.Set(gc.spawn, "turnsPerArmy", 1);
        // With turnsToGate at 0 the army is at the gate at once, so two placements plus one lost
        // turn leave 197.
        Scene.Set(gc.spawn, "turnsToGate", 0);
        Run("tap 0 0", "tap 5 5");
        Assert.Contains("turns 197", Shown);
        Assert.Contains("message: The army hits the gate! -1 turns", Shown);
        Assert.Contains("soldier-attack soldier-attack soldier-attack", Shown);
    }

    [Fact]
    public void CitizensWalkCoinsAndScoresFloatTheCursorBobsAndCloudsDrift()
    {
        Start(3, ". . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", ". . . . . .", "3 3 . . . .");
        Transform cloud = GameObject.Find("Cloud").transform;
        float cloudX = cloud.position.x;
        // Pressing shows the cursor; 0.3 s later it has bobbed and the cloud has drifted.
        Run("press 2 0");
        Transform cursor = Object.FindObjectOfType<Cursor>().transform;
        float cursorY = cursor.position.y;
        Engine.Advance(0.3f);
        Assert.NotEqual(cursorY, cursor.position.y);
        Assert.NotEqual(cloudX, cloud.position.x);

        // Releasing places the third 3, which joins into the 4 at (2, 0), pays a coin and floats
        // 90 points.
        Input.ReleaseMouse();
        Engine.Frame();
        Assert.Equal(4, Level(2, 0));
        Assert.Contains("coins 1", Shown);
        Assert.Equal("90", Object.FindObjectOfType<TextMeshFloatGone>().GetComponent<TextMesh>().text);
        Assert.NotNull(Object.FindObjectOfType<TextFloatGone>());
        Transform citizen = Object.FindObjectOfType<CitizenController>().transform;
        Vector3 start = citizen.position;
        // Three seconds later a citizen has moved and both floating texts are gone.
        Engine.Advance(3);
        Assert.NotEqual(start, citizen.position);
        Assert.Null(Object.FindObjectOfType<TextMeshFloatGone>());
        Assert.Null(Object.FindObjectOfType<TextFloatGone>());
    }

    /// <summary>
    /// Tiles in the board scene are named by their coordinates, such as "0, 1".
    /// </summary>
    static TileScript Tile(int x, int y) => GameObject.Find(x + ", " + y).GetComponent<TileScript>();

    [Fact]
    public void BoardSceneHighlightsFlashesAndPlacesTiles()
    {
        Random.InitState(1);
        Scene.LoadBoard();
        Engine.Frame();
        // With the seed set to 1, a pointer down on each cell of row 0 fills it.
        for (int x = 0; x < 6; x++) Host.Run("point " + x + " 0 down");
        BoardScript board = Object.FindObjectOfType<BoardScript>();
        TileScript.TileType current = board.GetCurrentObject();
        Host.Run("point 0 1 enter");
        Assert.Equal(Tile(0, 1).highlight, Tile(0, 1).GetComponent<Image>().color);
        // run counts the leading row 0 tiles of the current type. Hovering (0, 1) must make
        // exactly those flash, and there must be at least two.
        int run = 0;
        while (run < 6 && Tile(run, 0).tileType == current) run++;
        Assert.True(run >= 2);
        for (int x = 0; x < 6; x++) Assert.Equal(x < run, Tile(x, 0).flashing);

        Host.Run("point 0 1 exit");
        Assert.Equal(Tile(0, 1).unhighlight, Tile(0, 1).GetComponent<Image>().color);
        TileScript.TileType next = Field<TileScript.TileType>(board, "nextObject");
        // A pointer down on (0, 1) places the current type there, and the previewed next type
        // becomes current.
        Host.Run("point 0 1 down");
        Assert.True(Tile(0, 1).occupied);
        Assert.Equal(current, Tile(0, 1).tileType);
        Assert.Equal(next, board.GetCurrentObject());
    }
}
