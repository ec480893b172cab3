/*
 * Runs the game loop as one scene-wide controller that the other components reach through
 * GameController.instance. Awake keeps the first instance, creates the placeholder and cursor,
 * collects the sibling controllers and a Grid, then starts a game from saved tiles. Update routes
 * input by currentState. A press starts a drag, dragging previews the placement on the hovered
 * tile, and a release places, bulldozes, moves or opens a treasure. A completed move runs a fixed
 * sequence of turn steps, saves the board and then checks for game over.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
	[SerializeField]
	GameObject elementPrefab;
	[SerializeField]
	GameObject placeholderPrefab;
    [SerializeField]
    GameObject cursorPrefab;
    /// <summary>
    /// Created in Setup from cursorPrefab and moved to each tile the pointer enters.
    /// </summary>
    Cursor cursor;

    /// <summary>
    /// The piece waiting to be placed; its level, position and bulldoze or mover mode drive the
    /// branches in CheckTouchUp.
    /// </summary>
    public Placeholder currentSpawn;
    public bool dontDestoryOnLoad = false;
	public Grid grid;
    public Definitions.GameStates currentState;


    private static GameController _instance;
    /// <summary>
    /// True from a press made with turns left until the release; CheckTouching previews only while
    /// it is set.
    /// </summary>
    private bool touching = false;

    //controllers
    public HUD hud;
    public StatsController stats;
    public StoreController store;
    public AdController ads;
    public SpawnController spawn;
    public FBController social;
    GooglePlay google;
    public Achievements achievements;
    public ThemeController theme;

    /// <summary>
    /// Holds one earlier state only; ChangeGameStateTo overwrites it on every call and
    /// ResumePreviousState restores it.
    /// </summary>
    Definitions.GameStates previousState; //use for pause menu

    /// <summary>
    /// The tile hovered last frame; the preview in CheckTouching is redone only when the pointer
    /// reaches a different tile, and CheckTouchUp clears it.
    /// </summary>
    Element previousOnMouseElement;

    /// <summary>
    /// Starts at 1, rises by one per Restart, and is reported and reset by QuitDo.
    /// </summary>
    int gameCount;

    /// <summary>
    /// Falls back to finding the controller in the scene when read before Awake has stored it, so a
    /// GameController must exist in the loaded scene.
    /// </summary>
    public static GameController instance
    {
        get {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameController>();

                //Tell unity not to destory this object when loading a new scene
                if (_instance.dontDestoryOnLoad)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }

            }
            return _instance;
        }
    }





    /// <summary>
    /// The first controller to wake sets itself up and becomes the instance; any later copy
    /// destroys its whole GameObject.
    /// </summary>
    void Awake()
    {
        //if we don't a _instance set already set it to this
        if (_instance == null)
        {
            // Setup runs before _instance is assigned, so any read of instance during setup goes
            // through the finder in the getter.
            Setup();
            _instance = this;

            //Tell unity not to destory this object when loading a new scene
            if (dontDestoryOnLoad)
            {
                DontDestroyOnLoad(this);
            }

        }
        else if (this != _instance)
        {
            Destroy(this.gameObject);
        }


    }

    /// <summary>
    /// Order matters here: the sibling controllers and the grid must exist before NewGame, which
    /// reads saved tiles from stats and walks grid.w by grid.h. The gameover state set first
    /// becomes previousState once NewGame switches to playing.
    /// </summary>
    private void Setup()
    {
        gameCount = 1;

        currentSpawn = ((GameObject)Instantiate(placeholderPrefab)).GetComponent<Placeholder>();
        currentSpawn.gameObject.SetActive(false);
        cursor = ((GameObject)Instantiate(cursorPrefab)).GetComponent<Cursor>();

        ChangeGameStateTo(Definitions.GameStates.gameover);

        hud = GetComponent<HUD>();
        stats = GetComponent<StatsController>();
        store = GetComponent<StoreController>();
        ads = GetComponent<AdController>();
        spawn = GetComponent<SpawnController>();
        social = GetComponent<FBController>();
        google = GetComponent<GooglePlay>();
        achievements = GetComponent<Achievements>();
        theme = GetComponent<ThemeController>();


        grid = new Grid();


        NewGame();
    }

    void Start()
    {
        MyAnalytics.LogStart();
    }

    public void Quit()
    {
        Application.Quit();
    }

	void Update()
	{
        // Escape opens the quit panel when no window is shown and otherwise closes the open
        // window.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (hud.HudDisplayed() == null)
            {
                hud.ShowQuitPanel(true);
            } 
            else
            {
                hud.CloseOpenedWindow();
            }
        }

		// Board input is ignored while any UI is active, and in play also while grid units are
		// moving.
		if (hud.UIActive()) return;
		if (currentState == Definitions.GameStates.playing && !grid.movingUnits)
		{
			
			// Presses are checked even without turns so that the no-turns panel can appear; drags
			// and releases need turns left.
			CheckTouchDown();

            if(stats.HasTurns())
            {
				CheckTouchUp();
				CheckTouching();
            }
			
		}
        else if (currentState == Definitions.GameStates.tutorial)
        {
            TutorialLoop();

        }
    }

    /// <summary>
    /// In the tutorial, input is taken only when no HUD window is shown, and each release on a tile
    /// is handed to the Tutorial component to check.
    /// </summary>
    void TutorialLoop()
    {
        if (hud.HudDisplayed() == null)
        {
            CheckTouchDown();
            CheckTouching();

            if (Input.GetMouseButtonUp(0))
            {
                GameObject hit = grid.GetObjectAtMousePosition();
                if (hit)
                {
                    Element element = hit.GetComponent<Element>();
                    GetComponent<Tutorial>().CheckTutorial(element);
                }
            }
        } 
    }
		
	/// <summary>
	/// Moves the cursor and the placeholder's coordinates to the hovered tile and shows the upgrade
	/// display for what is there or for what placing would make.
	/// </summary>
	void CheckTouching()
	{
		if (touching)
		{
            GameObject clickedItem = grid.GetObjectAtMousePosition();
			if (clickedItem)
			{
				Element element = clickedItem.GetComponent<Element>();

                if (element == previousOnMouseElement) return;
                grid.ClearShowUpgradeFlash();

                previousOnMouseElement = element;

				if (element)
				{
                    cursor.MoveTo(element.transform.position);
					currentSpawn.UpdateXY(element.x, element.y);
                    // The placeholder is drawn on the tile only when it could land there: the tile
                    // is free, or the piece is a bulldozer.
                    if (!element.occupied || currentSpawn.IsBulldoze())
                    {

                        Vector3 adjustedPos = element.transform.position;
                        adjustedPos.z = -1f; //put placeholder on top of tile
                        currentSpawn.transform.position = adjustedPos;
                        currentSpawn.flash = true;
                    }
                    
                    if (element.level > 0)
                    {
                        // Levels step up by one except 41, which maps to 25; level 12 previews 12
                        // to 13, level 41 previews 41 to 25.
                        int nextLevel = element.level == 41 ? 25 : element.level + 1;
                        hud.ShowUpgradeDisplay(true, element.GetSprite(element.level), element.GetSprite(nextLevel));
                    }
                    else
                    {
                        // For an empty tile, when CheckUpgrade returns true the preview shows
                        // currentSpawn.checkLevel and the level after it, using the same 41 to 25
                        // rule.
                        if (grid.CheckUpgrade(currentSpawn.x, currentSpawn.y, currentSpawn.level, false, true))
                        {
                            hud.ShowUpgradeDisplay(true, currentSpawn.GetSprite(currentSpawn.checkLevel), currentSpawn.GetSprite(currentSpawn.checkLevel == 41 ? 25 : currentSpawn.checkLevel + 1));
                        }
                        else
                        {
                            hud.ShowUpgradeDisplay(true);
                        }
                    }
				}
			}
		}
	}


	void CheckTouchDown()
	{
		if (Input.GetMouseButtonDown(0))
		{
            if (stats.HasTurns())
            {
                touching = true;
                currentSpawn.flash = true; //currentSpawn flash the shine..
                currentSpawn.ready = false;
            }
            else
            {
                hud.ShowNoTurns(true);
            }
		}
	}

	/// <summary>
	/// The release ends the drag and resolves the move on the tile under the pointer. Only outcomes
	/// that set placed use a turn and run the end-of-turn steps; picking an item up with the mover
	/// just loads it into the placeholder.
	/// </summary>
	void CheckTouchUp()
	{
		if (Input.GetMouseButtonUp(0))
		{

            hud.ShowUpgradeDisplay(true);
            cursor.HideCursor(true);
 
            touching = false;
            
            previousOnMouseElement = null;
            
			//resolve item placement
            //if bulldozer then remove items
            GameObject clickedItem = grid.GetObjectAtMousePosition();
			if (clickedItem)
			{
                bool placed = false;
                bool movePlaceholder = true;

                Element element = clickedItem.GetComponent<Element>();
                // A normal piece goes only onto a free tile; placing level 20 also calls
                // grid.FindTrapped on that tile.
                if (element && !element.occupied && !currentSpawn.IsBulldoze() && !currentSpawn.IsMover())
                {
                    element.PlaceItem(currentSpawn.level, true, true, currentSpawn.IsBonus());

                    if (element.level == 20)
                    {
                        grid.FindTrapped(element, true);
                    }

                    placed = true;

                } 
                else
                {
                    // A bulldozer on an occupied tile has three outcomes: a tile whose element can
                    // move is set to 21, the units move, and it is set to 21 again; level 41
                    // becomes 24; anything else is cleared.
                    if (element && element.occupied && (currentSpawn.IsBulldoze() || currentSpawn.IsMover()))
                    {
                        if (currentSpawn.IsMover())
                        {
                            currentSpawn.SetItem(element.level, false, element.IsBonus());
                            //swap current item with this item
                            currentSpawn.transform.position = element.transform.position;
                            element.Reset(true);
                            grid.UpdateGround();

                        } else
                        {
                            if (element.canMove)
                            {
                                SoundController.instance.PlayOops();
                                // The other units have already moved here, so the unit movement in
                                // the end-of-turn steps is skipped.
                                movePlaceholder = false;
                                element.PlaceItem(21, false, false);
                                grid.MoveAllUnits(false);
                                element.PlaceItem(21, true);

                            } else if (element.level == 41)
                            {
                                SoundController.instance.PlaySweet2();
                                element.PlaceItem(24, true);
                            }
                            else
                            {
                                element.Reset(true);
                            }

                            stats.Nuke++;
                            placed = true;
                        }
                    }
                    else if (element.level >= 24 && element.level <= 25)
                    {
                        element.OpenTreasure();
                        placed = true;
                    }
                    else
                    {
                        //play sound cant place
                        SoundController.instance.PlayCantPlace();
                    }

                   
                }

                // The end-of-turn steps run in this order: new piece and its save, unit movement,
                // placeholder to the free cell found from the tapped tile, turn count, spawns,
                // weather, revenue, then saving tiles and stats before redrawing the ground.
                if (placed)
                {
                    //set placeholder
                    currentSpawn.SetRandomItem();

                    stats.SavePlacehold(currentSpawn.level);

                    if (movePlaceholder)
                    {
                        grid.MoveAllUnits(true);
                    }
                    currentSpawn.transform.position = grid.FindNextFreeCell(element.x, element.y);

                    stats.UpdateTurnsLeft(true);
                    spawn.MyTurn();

                    GetComponent<WeatherController>().Disaster();

                    grid.GenerateRevenue();

                    stats.SaveTiles(grid.tiles);
                    stats.Save();

                    grid.UpdateGround();
                }

                // Checked after every release over the board, whether or not a move was made.
                if (grid.CheckGameOver())
                {
                    GameOver();
                }

			}
            else
            {
                currentSpawn.flash = true; 
            }

            grid.ClearShowUpgradeFlash();
		}
	
    }

    /// <summary>
    /// Loads saved tiles and the saved placeholder level into a fresh grid; the placeholder is
    /// shown only after 0.25 seconds.
    /// </summary>
    public void NewGame()
    {
        ChangeGameStateTo(Definitions.GameStates.playing);

        NewGrid(stats.LoadTileData());

        currentSpawn.SetRandomItem(stats.LoadPlaceholder());

        //prevents bugspawn
        Invoke("PlacePlaceHolder", 0.25f);
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks those calls without a compile error;
    /// the placeholder appears at the free cell found from 3,3.
    /// </summary>
    void PlacePlaceHolder()
    {
        currentSpawn.transform.position = grid.FindNextFreeCell(3, 3);
        currentSpawn.gameObject.SetActive(true);
        grid.UpdateGround();
    }

    /// <summary>
    /// The where label names the caller in analytics, giving events such as Restart_gameover by
    /// default.
    /// </summary>
    public void Restart(string where = "gameover")
    {
        
        ads.ShowEndAd();
        stats.ResetTurnsUsed();
        gameCount++;
        hud.ShowRestartButton(false); //this one is the pause screen button

        MyAnalytics.LogClick("Restart_" + where);

        SoundController.instance.PlayClick();

        // Counters and the store are reset before the grid, spawns, stats and placeholder, and the
        // placeholder is placed again after 0.25 seconds as in NewGame.
        ChangeGameStateTo(Definitions.GameStates.playing);
        stats.GamesCount = stats.GamesCount + 1;
        store.ResetStoreInventory(false);
        grid.Reset();
        spawn.Reset();
        stats.Reset();
        currentSpawn.Reset();

        //prevents bugspawn
        Invoke("PlacePlaceHolder", 0.25f);

        hud.ShowGameOver(false);
    }

    /// <summary>
    /// Hides the placeholder, switches to gameover and passes the score and the turns used to the
    /// GooglePlay component.
    /// </summary>
    public void GameOver()
    {
        //place holder inactive
        currentSpawn.gameObject.SetActive(false);

        ChangeGameStateTo(Definitions.GameStates.gameover);
        hud.ShowGameOver(true);

        google.HighScore(stats.score);
        google.HighTurns(stats.turnsUsed);
    }

	/// <summary>
	/// Builds one element per cell at position x, y with z equal to y, so higher rows sit farther
	/// back. With saved tiles each element loads the value at the index grid.GetIndexFromPos gives
	/// for its cell; with null it keeps the prefab's state.
	/// </summary>
	void NewGrid(int[] tiles = null)
	{
		//setup a new empty grid
		for (int x = 0; x < grid.w; x++)
		{
			for (int y = 0; y < grid.h; y++)
			{
				GameObject newElement = (GameObject)Instantiate(elementPrefab, new Vector3(x, y, y), transform.rotation);
                if (tiles!=null)
                {
                    int index = grid.GetIndexFromPos(x, y);
                    newElement.GetComponent<Element>().Load(tiles[index]);
                }
			}
		}
	}

    public bool IsRunning()
    {
        return currentState == Definitions.GameStates.playing;
    }

    /// <summary>
    /// Records the state being left, so one ResumePreviousState call returns to it.
    /// </summary>
    public void ChangeGameStateTo(Definitions.GameStates state)
    {
        previousState = currentState;
        currentState = state;
    }

    public void ResumePreviousState()
    {
        currentState = previousState;
    }

    /// <summary>
    /// Logs the session totals, then resets the game count to 1 and both static ad counters to 0,
    /// so a later call reports only what happened since.
    /// </summary>
    public void QuitDo()
    {
        MyAnalytics.LogQuit(gameCount.ToString(), stats.coins.ToString(), AdController.googleAds.ToString(), AdController.vidAds.ToString());
        gameCount = 1;
        AdController.googleAds = 0;
        AdController.vidAds = 0;
    }


}
