/*
 * One grid cell of the board: it forwards pointer events to BoardScript and shows the result with
 * colour, alpha and a GUIAnim scale loop. Hovering a free cell highlights it and asks the board to
 * flash matching neighbours; pressing a free cell takes the board's current object type, advances
 * the queue and colours the cell. Flash and ResetFlash are driven by the board's flood fill.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TileScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {

	public int x;
	public int y;

	public Color highlight;
	public Color unhighlight;

	public bool myCell;

	public BoardScript board;

	public bool occupied;
	public TileType tileType;

	private Image image;

	public bool flashing;

	private GUIAnim guiAnim;

	public enum TileType {empty, wood, rock};

	void Start () {
		image = GetComponent<Image> ();
		// Start caches the Image and the first child's GUIAnim; Flash, ResetFlash and colour
		// changes need these.
		guiAnim = (GUIAnim) transform.GetChild (0).GetComponent ("GUIAnim");
	}

	public void ResetFlash(){
		flashing = false;
		// The loop is only stopped when an animation is running; the alpha reset below always
		// runs.
		if (guiAnim.IsAnimating ()) {
			guiAnim.m_ScaleLoop.Enable = false;
			guiAnim.MoveIn ();
			guiAnim.Anim_Idle_StopScaleLoop ();
		}

		Color c = image.color;
		c.a = 1f;
		image.color = c;
	}

	public void Flash(TileType tile) {

		Color c = image.color;
		// Half alpha marks a tile as part of a flashing group until ResetFlash restores it to 1.
		c.a = 0.5f;	
		image.color = c;

		flashing = true;

		if (!guiAnim.IsAnimating ()) {
			guiAnim.m_ScaleLoop.Enable = true;
			guiAnim.MoveIn ();
		}
	}

	public void Highlighted(bool highlighted){
		
		if (highlighted) {
			image.color = highlight;
		} else {
			image.color = unhighlight;
		}
	}

	private void SetColor(TileType tile) {

		if (tile == TileType.rock) {
			image.color = Color.cyan;
		} else if (tile == TileType.wood) {
			image.color = Color.blue;
		}
	}

	public void OnPointerDown (PointerEventData eventData){

		// A cell can be filled once; later presses are ignored.
		if (occupied) {
			return;
		}

		occupied = true;
		tileType = board.GetCurrentObject();
		// Reading the current object before advancing matters: the reverse order would place the
		// queued next item.
		board.GetNextObject ();
		guiAnim.MoveIn ();
		SetColor (tileType);
	}

	public void OnPointerUp (PointerEventData eventData){

	}

	public void OnPointerEnter (PointerEventData eventData){

		// Returns early on occupied cells; IsTargetOccupied has already cleared every flash in
		// that case.
		if (board.IsTargetOccupied (x, y)) {
			return;
		}
		Highlighted (true);
		board.FlashNeighbors (x, y, board.GetCurrentObject());
	}

	public void OnPointerExit (PointerEventData eventData){

		// An occupied cell keeps its colour, which SetColor set when it was placed.
		if (occupied) {
			return;
		}
		Highlighted (false);
	}

	public bool IdenticalTo(TileType type){
		return tileType == type;
	}
}
