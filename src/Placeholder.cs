/*
 * Shows the item about to be placed: picks its sprite, pulses its child sprite while ready or
 * flashing, and pushes that sprite to the HUD. The next item comes from a small stash-and-queue
 * that can repeat the current item a set number of times before returning to the item it replaced,
 * and otherwise from a random level, easier in easy mode.
 */
using UnityEngine;

public class Placeholder : Element {

	public bool flash = false;
	public bool ready = false;
	public int checkLevel;

	private float midScale = 1.05f;
	private float rate = 2.5f;
	private float ratio = 1.35f;

	[SerializeField]
	Sprite bulldoze;
	[SerializeField]
	Sprite wildcard;
    [SerializeField]
    Sprite finger;

	private Vector3 scale;
	private Transform child;

	/// <summary>
	/// Level that was showing before SetItem replaced it; 0 means nothing is stashed.
	/// </summary>
	private int stashedItem = 0;
	/// <summary>
	/// How many more times GetStashedItem repeats the current level before restoring stashedItem.
	/// </summary>
	private int queueItemQty = 0;

	private bool easyMode;
	private bool bonus = false;

	protected override void Awake(){
		child = this.transform.GetChild (0);
		spriteRenderer = child.GetComponent<SpriteRenderer> ();

		ready = true;
	}

	protected override void Start(){
		// Range(1, 5) yields 1 to 4, so easy mode starts on with a 1 in 4 chance; Reset below uses
		// 0 to 4, a 1 in 5 chance.
		easyMode = Random.Range (1, 5) == 2;
	}

	void Update () {

		if (flash || ready) {
			// The scale swings between 1.05 / 1.35 ≈ 0.78 and 1.05 × 1.35 ≈ 1.42 as the sine runs
			// from -1 to 1, about every 2.5 seconds.
			float factor = midScale * Mathf.Pow (ratio, Mathf.Sin (Time.time * rate));

			for (int i = 0; i < 3; i++) {
				scale [i] = factor;
			}

			child.transform.localScale = scale;
		}

	}

	protected override void LoadTexture(int index, bool bonus = false){

		if (IsBuildingRange (index, false)) {
			spriteRenderer.sprite = bonus ? bonusEmptyTextures [index] : emptyTextures [index];
		} else if (IsEnemyRange (index, false)) {
			// Enemy and junk sprites are picked by index % 20, e.g. level 23 uses texture 3.
			spriteRenderer.sprite = enemyTextures [index%20];
		} else if (index == 99) {
			spriteRenderer.sprite = bulldoze;
		} else if (index == 100) {
			spriteRenderer.sprite = wildcard;
		} else if (index == 101) {
			spriteRenderer.sprite = finger;
		} else if (IsJunkRange (index)) {
			spriteRenderer.sprite = disasterTexture [index%20];
		}

		// The HUD is updated even when no branch matched, showing the sprite that was already set.
		GameController.instance.hud.UpdateCurrentItem (spriteRenderer.sprite);

	}

	public void Reset() {
		easyMode = Random.Range (0, 5) == 2;
	}

	public void OffEasyMode() {
		easyMode = false;
	}

	public bool IsBulldoze() {
		return level == 99;
	}

	public bool IsMover() {
		return level == 101;
	}

	public void SetRandomItem(int item = -1) {
		ready = true;
		if (item == -1) {
			item = GetStashedItem ();
		}
		bonus = false;
		// Example: level 5 showing, AddToQueue(99) stashes 5; the next two calls return 99, the
		// third returns 5 and clears the stash, the fourth rolls randomly.
		level = item == -1 ? ( easyMode ? Definitions.GetEasyRandomLevel () : Definitions.GetRandomLevel()) : item;
		checkLevel = level;
		LoadTexture (level);
	}

	private int GetStashedItem() {
		int item = -1;

		if (stashedItem > 0) {
			if (queueItemQty > 0) {
				queueItemQty--;
				item = level;
			} else {
				item = stashedItem;
				stashedItem = 0;
			}
		}

		return item;
	}

	public void AddToQueue(int lv, int defaultQty = 2){
		queueItemQty = defaultQty;

		SetItem (lv);
	}


	public void SetItem(int item, bool stash = true, bool bonus = false) {
		if (stash) {
			// Nothing is restored later if the replaced level was 0, because GetStashedItem only
			// acts on a stash above 0.
			stashedItem = level;
		}
		this.bonus = bonus;
		level = item;
		// checkLevel mirrors the placed item so ResetLevelOnCheck can put level back after it is
		// changed temporarily.
		checkLevel = item;
		LoadTexture (item, bonus);
	}

	public void ResetLevelOnCheck() {
		level = checkLevel;
	}

	public void UpdateXY(int x, int y) {
		this.x = x;
		this.y = y;
	}

	public override bool IsBonus() {
		return bonus;
	}

	public virtual void LevelUp(bool bonus = false, bool justUpgraded = false){}

	public override void PlaceItem( int item, bool userPlaced = true, bool addScore = true, bool bonus = false ){}
	public override void GoToAndReset( Vector3 go ){}
	public override void MoveTo( Vector3 to, bool animate = false){}
}
