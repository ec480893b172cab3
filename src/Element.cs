using UnityEngine;
using System.Collections;

/// <summary>
/// One cell of the board, registered in the grid at its position when it wakes. The item shows on the
/// sprite of child 0, which slides away when the item moves; the ground is the cell's own sprite.
/// Levels: 1..8 buildings, 20 unit, 21 grave, 24 and 25 chests, 40 rubble, 41 junk.
/// </summary>
public class Element : MonoBehaviour {

	public int x;
	public int y;
	public int level;

	[SerializeField]
	protected Sprite[] emptyTextures;
	[SerializeField]
	protected Sprite[] bonusEmptyTextures;
	[SerializeField]
	protected Sprite[] enemyTextures;
	[SerializeField]
	protected Sprite[] disasterTexture;
	[SerializeField]
	GameObject citizenPrefab;

	protected SpriteRenderer spriteRenderer;

	private bool bonus = false;
	private GameObject citizen;
	private Vector3 slideTo;

	public bool occupied {
		get { return level > 0; }
	}

	public bool canMove {
		get { return level == Definitions.kEnemyUnit; }
	}

	public bool sliding { get; private set; }

	protected virtual void Awake () {
		spriteRenderer = transform.GetChild (0).GetComponent<SpriteRenderer> ();
		x = Mathf.RoundToInt (transform.position.x);
		y = Mathf.RoundToInt (transform.position.y);
		Grid grid = GameController.instance.grid;
		grid.tiles [grid.GetIndexFromPos (x, y)] = this;
	}

	protected virtual void Start () {
	}

	protected virtual void LoadTexture (int index, bool bonus = false) {
		spriteRenderer.sprite = bonus && IsBuildingRange (index, false) ? bonusEmptyTextures [index] : GetSprite (index);
	}

	/// <summary>
	/// The plain sprite of a level, or null for an empty cell or a level without one.
	/// </summary>
	public Sprite GetSprite (int level) {
		if (IsBuildingRange (level, false)) {
			return emptyTextures [level];
		} else if (IsEnemyRange (level, false)) {
			return enemyTextures [level % 20];
		} else if (IsJunkRange (level)) {
			return disasterTexture [level % 20];
		}
		return null;
	}

	public virtual bool IsBonus () {
		return bonus;
	}

	public void Load (int level) {
		if (level > 0) {
			PlaceItem (level, false, false);
		}
	}

	/// <summary>
	/// Scores 10 · 3^(n−1) with n = level % 20, so level 1 gives 10 and level 3 gives 90. A building
	/// of kCitizenLevel or more keeps one citizen. An item placed by the user is checked for an
	/// upgrade, and so is each level an upgrade places, which makes upgrades chain.
	/// </summary>
	public virtual void PlaceItem (int item, bool userPlaced = true, bool addScore = true, bool bonus = false) {
		GameController gc = GameController.instance;
		level = item;
		this.bonus = bonus;
		LoadTexture (item, bonus);

		if (addScore) {
			int points = 10 * (int)Mathf.Pow (3, level % 20 - 1);
			gc.stats.AddScore (points);
			GameObject number = FastPoolManager.GetPool (Definitions.kTextPool).FastInstantiate (null);
			number.transform.position = transform.position;
			number.GetComponent<TextMeshFloatGone> ().SetNum (points);
		}

		if (userPlaced && item == 1) {
			gc.stats.Bush++;
		}

		bool home = IsBuildingRange (level, false) && level >= Definitions.kCitizenLevel;
		if (home && citizen == null) {
			citizen = Instantiate (citizenPrefab);
			citizen.transform.position = transform.position;
			citizen.GetComponent<CitizenController> ().SetHome (transform);
		} else if (!home) {
			RemoveCitizen ();
		}

		if (userPlaced) {
			gc.grid.CheckUpgrade (x, y, level, true, false);
		}
	}

	public void Reset (bool playSound) {
		level = 0;
		bonus = false;
		LoadTexture (0);
		RemoveCitizen ();
		if (playSound) {
			SoundController.instance.PlayClick ();
		}
	}

	void RemoveCitizen () {
		if (citizen != null) {
			Destroy (citizen);
			citizen = null;
		}
	}

	public void OpenTreasure () {
		GameController gc = GameController.instance;
		int coins = level == Definitions.kChestTwo ? Definitions.kChestTwoCoins : Definitions.kChestOneCoins;
		if (level == Definitions.kChestTwo) {
			gc.stats.TreasureL2++;
		} else {
			gc.stats.TreasureL1++;
		}
		gc.stats.AddCoins (coins);
		gc.hud.ShowMessage (coins + " Coins!");
		SoundController.instance.PlayCoins ();
		Reset (false);
	}

	public virtual void GoToAndReset (Vector3 go) {
		MoveTo (go, true);
	}

	/// <summary>
	/// The cell empties at once. When animated, its sprite slides to the target in kUpgradeMoveTime
	/// and then shows the cell's own item again.
	/// </summary>
	public virtual void MoveTo (Vector3 to, bool animate = false) {
		Sprite sprite = spriteRenderer.sprite;
		Reset (false);
		if (animate) {
			spriteRenderer.sprite = sprite;
			slideTo = to;
			StopCoroutine ("Slide");
			StartCoroutine ("Slide");
		}
	}

	IEnumerator Slide () {
		sliding = true;
		Transform item = spriteRenderer.transform;
		item.localPosition = Vector3.zero;
		Vector3 from = item.position;
		for (float time = 0; time < Definitions.kUpgradeMoveTime; time += Time.deltaTime) {
			item.position = Vector3.Lerp (from, slideTo, time / Definitions.kUpgradeMoveTime);
			yield return null;
		}
		item.localPosition = Vector3.zero;
		LoadTexture (level, bonus);
		sliding = false;
	}

	public static bool IsBuildingRange (int index, bool upgradable) {
		return index >= 1 && index <= (upgradable ? Definitions.kMaxBuildingUpgradable - 1 : Definitions.kMaxBuildingUpgradable);
	}

	public static bool IsEnemyRange (int index, bool upgradable) {
		if (upgradable) {
			return index >= Definitions.kGraveUnit && index <= Definitions.kChestOne;
		}
		return index >= Definitions.kEnemyUnit && index <= Definitions.kChestTwo;
	}

	public static bool IsJunkRange (int index) {
		return index == Definitions.kWildcardBlank || index == Definitions.kWildcardMax;
	}
}
