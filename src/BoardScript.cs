/*
 * Builds a 6x6 grid of tile prefabs under the board RectTransform and reacts to pointer events
 * that the tiles forward to it. It keeps a two-item queue of upcoming tile types (current and
 * next) that tiles read when they are placed. When the pointer hovers a free tile, a flood fill
 * collects the same-typed tiles connected to it and flashes them if there are at least two. Start
 * must run first: it allocates the grid, fills it and draws the first queue entries before any
 * tile can call back.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardScript : MonoBehaviour {

	private const int rows = 6;
	private const int cols = 6;
	/// <summary>
	/// Horizontal inset in canvas units on each side of the board; it offsets every tile's x
	/// position and is subtracted twice from the canvas width.
	/// </summary>
	private const int padding = 25 + 10;
	private const int boardPadding = 100;
	private const int bannerPadding = 120;
	private const int canvasWidth = 800;
	/// <summary>
	/// Screens whose width-to-height ratio is above this get kExtraPadding added to the inset on
	/// both sides.
	/// </summary>
	private const float kFourThree = 0.66f;
	private const int kExtraPadding = 25;

	public RectTransform board;
	public GameObject tilePrefab;
	public GameObject selected;
	private float tileSize;

	/// <summary>
	/// Indexed [row, col], where row sets the tile's x position and col its y position (see
	/// SetupBoard).
	/// </summary>
	private GameObject[,] cells;

	private TileScript currentTile;

	/// <summary>
	/// Tiles collected by the current flood fill; it also serves as the visited set that stops the
	/// recursive checks from looping.
	/// </summary>
	private List<TileScript> matchingTiles = new List<TileScript>();

	/// <summary>
	/// Together with nextObject this forms a queue: placing a tile consumes currentObject and
	/// shifts nextObject forward.
	/// </summary>
	private TileScript.TileType currentObject;
	private TileScript.TileType nextObject;

	void Start () {
		cells = new GameObject[rows, cols];
		SetupBoard ();
		GetNextObject ();
		AddBoardPadding ();
	}

	void SetupBoard(){

		int extraPadding = 0;
		float asp = (float)Screen.width / (float)Screen.height;
		if (asp > kFourThree) {
			extraPadding = kExtraPadding;
		}

		// Example: with the extra inset, 800 - (35 + 25) * 2 = 680, so tileSize = 680 / 6 ≈ 113.3;
		// without it, 730 / 6 ≈ 121.7.
		float boardWidth = canvasWidth - (padding + extraPadding)*2;

		tileSize = boardWidth / rows;

		for (int row = 0; row < rows; row++) {
			for (int col = 0; col < cols; col++) {

				GameObject cell = Instantiate (tilePrefab) as GameObject;

				cell.transform.SetParent (board, false); 

				cell.name = row + ", " + col;

				cells[row, col] = cell;

				// Row drives x and col drives y, so cells[row, col] is column-major on screen;
				// posX includes the inset so the grid is centred.
				float posX = (row) * tileSize + padding + extraPadding;
				float posY = (col) * tileSize;

				RectTransform rect = cell.GetComponent<RectTransform> ();
				rect.sizeDelta = new Vector3 (tileSize,tileSize);
				rect.localPosition = new Vector3 (posX,posY,0);

				TileScript t = (TileScript)cell.GetComponent ("TileScript");
				t.x = row;
				t.y = col;
				// Each tile is given its grid coordinates and a back-reference so its pointer
				// handlers can call FlashNeighbors, IsTargetOccupied and the object queue.
				t.board = this;

			}
		}
	}

	void AddBoardPadding(){

		// Moves the whole board up by 100 + 120 = 220 canvas units from its current position.
		int totalPadding = boardPadding;
		totalPadding += bannerPadding;

		RectTransform rect = board.GetComponent<RectTransform> ();
		rect.localPosition = new Vector3 (rect.localPosition.x, rect.localPosition.y + totalPadding, rect.localPosition.z);

	}

	void Update () {

	}
		
	public void Highlight(int x, int y){

	}

	public void ResetFlash(int x, int y){
	
	}

	/// <summary>
	/// Clears the previous result, then flood-fills outward from (x, y) in all four directions
	/// collecting tiles whose type equals tileType; the hovered tile itself is never added.
	/// </summary>
	public void FlashNeighbors(int x, int y, TileScript.TileType tileType){

		currentTile = cells [x, y].GetComponent<TileScript> ();

		matchingTiles.Clear ();

		// Clears every flash left from an earlier hover before the new set is marked.
		RecheckAllTiles ();

		CheckLeftFrom (x, y, tileType);
		CheckUpFrom (x, y, tileType);
		CheckDownFrom (x, y, tileType);
		CheckRightFrom (x, y, tileType);

		// Flashing needs at least two connected matches, e.g. two matching tiles left of the
		// hovered one flash, a single one does not.
		if (matchingTiles.Count >= 2) {
			foreach (TileScript t in matchingTiles) {
				t.Flash (currentTile.tileType);
				print ("flashing");
			}
		}
	}

	private void RecheckAllTiles(){
		for (int row = 0; row < rows; row++) {
			for (int col = 0; col < cols; col++) {
				TileScript ot = cells [row, col].GetComponent<TileScript> ();
				ot.ResetFlash ();
			}
		}
	}

	/// <summary>
	/// Each directional check stops at the grid edge or at an already collected tile; on a match it
	/// adds the tile and recurses in the three directions other than back where it came from; a
	/// non-matching neighbour is unflashed.
	/// </summary>
	private bool CheckLeftFrom(int x, int y, TileScript.TileType tileType){

		if (x - 1 < 0) {
			return false;
		}

		TileScript other = cells[x-1, y].GetComponent<TileScript> ();

		if (matchingTiles.Contains (other)) {
			return false;
		}

		if (other.IdenticalTo (tileType)) {
			matchingTiles.Add (other);
			CheckLeftFrom (x - 1, y, tileType);
			CheckUpFrom (x - 1, y, tileType);
			CheckDownFrom (x - 1, y, tileType);
		} else {
			other.ResetFlash ();
		}

		return true;
	}

	private bool CheckDownFrom(int x, int y, TileScript.TileType tileType){

		if (y - 1 < 0) {
			return false;
		}

		TileScript other = cells [x, y - 1].GetComponent<TileScript> ();

		if (matchingTiles.Contains (other)) {
			return false;
		}

		if (other.IdenticalTo (tileType)) {
			matchingTiles.Add (other);
			CheckDownFrom (x, y - 1, tileType);
			CheckLeftFrom (x, y - 1, tileType);
			CheckRightFrom (x, y - 1, tileType);
		} else {
			other.ResetFlash ();
		}

		return true;
	}

	private bool CheckUpFrom(int x, int y, TileScript.TileType tileType){

		if (y + 1 > rows - 1) {
			return false;
		}

		TileScript other = cells [x, y + 1].GetComponent<TileScript> ();

		if (matchingTiles.Contains (other)) {
			return false;
		}

		if (other.IdenticalTo (tileType)) {
			matchingTiles.Add (other);
			CheckUpFrom (x, y + 1, tileType);
			CheckLeftFrom (x, y + 1, tileType);
			CheckRightFrom (x, y + 1, tileType);
		} else {
			other.ResetFlash ();
		}

		return true;
	}

	private bool CheckRightFrom(int x, int y, TileScript.TileType tileType){

		if (x + 1 > rows - 1) {
			return false;
		}

		TileScript other = cells[x+1, y].GetComponent<TileScript> ();

		if (matchingTiles.Contains (other)) {
			return false;
		}

		if (other.IdenticalTo (tileType)) {
			matchingTiles.Add (other);
			CheckRightFrom (x + 1, y, tileType);
			CheckUpFrom (x + 1, y, tileType);
			CheckDownFrom (x + 1, y, tileType);
		} else {
			other.ResetFlash ();
		}

		return true;
	}

	/// <summary>
	/// Also clears every flash when the cell is occupied, so hovering a placed tile removes any
	/// highlight group.
	/// </summary>
	public bool IsTargetOccupied(int x, int y){
		if (cells [x, y].GetComponent<TileScript> ().occupied) {
			RecheckAllTiles ();
			return true;
		}
		return false;
	}

	public void CheckShipPlacement(int x, int y){

	}

	public void GetNextObject(){

		// The field starts at empty, the enum's zero value, so the first call draws both queue
		// entries; later calls shift next into current and draw a new next.
		if (currentObject == TileScript.TileType.empty) {
			currentObject = GetRandomEnum<TileScript.TileType> ();
			nextObject = GetRandomEnum<TileScript.TileType> ();
		} else {
			currentObject = nextObject;
			nextObject = GetRandomEnum<TileScript.TileType> ();
		}
	}

	public TileScript.TileType GetCurrentObject(){
		return currentObject;
	}

	static T GetRandomEnum<T>()
	{
		System.Array A = System.Enum.GetValues(typeof(T));
		// Random.Range with ints excludes the upper bound and starts at 1, so the first declared
		// value is never returned; for TileType that means only wood or rock.
		T V = (T)A.GetValue(UnityEngine.Random.Range(1,A.Length));
		return V;
	}
}
