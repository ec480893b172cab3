/*
 * Keeps the per-achievement claimed flags and builds the achievement list UI. On Awake it reads
 * the saved flags through the XML save helpers, then instantiates one AchievementEntry per
 * configured item and hands it that item's data. Entries read and set flags by id, and the id is
 * looked up by reflection as a property name of AchievementSettings. Every configured id must
 * therefore equal one of those property names.
 */
using UnityEngine;
using System.Xml.Serialization;
using XMLEncrypto;

/// <summary>
/// Holds one flag per achievement. The properties are what gets serialized: Turn50 as an XML
/// attribute and the others as elements, which is the serializer's default.
/// </summary>
[XmlRoot]
public class AchievementSettings{

	bool turn50;
	bool turn200;
	bool turn500;
	bool turn1000;
	bool turn2500;
	bool turn10000;
	bool score10k;
	bool score100k;
	bool score500k;
	bool score1m;
	bool score10m;
	bool score50m;
	bool games10;
	bool games50;
	bool games100;
	bool shop25;
	bool shop250;
	bool shop1000;
	bool thunder25;
	bool thunder100;
	bool thunder500;
	bool bush10000;
	bool nuke1000;
	bool wild1000;
	bool more4;
	bool more5;
	bool more6;
	bool more7;
	bool more8;
	bool treasurel1_5;
	bool treasurel2_5;
	bool enemy_5;
	bool enemy_10;
	bool enemy_20;

	[XmlAttribute]
	public bool Turn50 { get { return turn50; } set { turn50 = value; } }
	public bool Turn200 { get { return turn200; } set { turn200 = value; } }
	public bool Turn500 { get { return turn500; } set { turn500 = value; } }
	public bool Turn1000 { get { return turn1000; } set { turn1000 = value; } }
	public bool Turn2500 { get { return turn2500; } set { turn2500 = value; } }
	public bool Turn10000 { get { return turn10000; } set { turn10000 = value; } }
	public bool Score10k { get { return score10k; } set { score10k = value; } }
	public bool Score100k { get { return score100k; } set { score100k = value; } }
	public bool Score500k { get { return score500k; } set { score500k = value; } }
	public bool Score1m { get { return score1m; } set { score1m = value; } }
	public bool Score10m { get { return score10m; } set { score10m = value; } }
	public bool Score50m { get { return score50m; } set { score50m = value; } }
	public bool Games10 { get { return games10; } set { games10 = value; } }
	public bool Games50 { get { return games50; } set { games50 = value; } }
	public bool Games100 { get { return games100; } set { games100 = value; } }
	public bool Shop25 { get { return shop25; } set { shop25 = value; } }
	public bool Shop250 { get { return shop250; } set { shop250 = value; } }
	public bool Shop1000 { get { return shop1000; } set { shop1000 = value; } }
	public bool Thunder25 { get { return thunder25; } set { thunder25 = value; } }
	public bool Thunder100 { get { return thunder100; } set { thunder100 = value; } }
	public bool Thunder500 { get { return thunder500; } set { thunder500 = value; } }
	public bool Bush10000 { get { return bush10000; } set { bush10000 = value; } }
	public bool Nuke1000 { get { return nuke1000; } set { nuke1000 = value; } }
	public bool Wild1000 { get { return wild1000; } set { wild1000 = value; } }
	public bool More4 { get { return more4; } set { more4 = value; } }
	public bool More5 { get { return more5; } set { more5 = value; } }
	public bool More6 { get { return more6; } set { more6 = value; } }
	public bool More7 { get { return more7; } set { more7 = value; } }
	public bool More8 { get { return more8; } set { more8 = value; } }
	public bool TreasureL1_5 { get { return treasurel1_5; } set { treasurel1_5 = value; } }
	public bool TreasureL2_5 { get { return treasurel2_5; } set { treasurel2_5 = value; } }
	public bool Enemy_5 { get { return enemy_5; } set { enemy_5 = value; } }
	public bool Enemy_10 { get { return enemy_10; } set { enemy_10 = value; } }
	public bool Enemy_20 { get { return enemy_20; } set { enemy_20 = value; } }



	/// <summary>
	/// Clears every flag. A fresh AchievementSettings already starts with all flags false, because
	/// bool fields default to false.
	/// </summary>
	public void Init() {
		turn50 = false;
		turn200 = false;
		turn500 = false;
		turn1000 = false;
		turn2500 = false;
		turn10000 = false;
		score10k = false;
		score100k = false;
		score500k = false;
		score1m = false;
		score10m = false;
		score50m = false;
		games10 = false;
		games50 = false;
		games100 = false;
		shop25 = false;
		shop250 = false;
		shop1000 = false;
		thunder25 = false;
		thunder100 = false;
		thunder500 = false;
		bush10000 = false;
		nuke1000 = false;
		wild1000 = false;
		more4 = false;
		more5 = false;
		more6 = false;
		more7 = false;
		more8 = false;
		treasurel1_5 = false;
		treasurel2_5 = false;
		enemy_5 = false;
		enemy_10 = false;
		enemy_20 = false;
	}
}

public class Achievements : MonoBehaviour {

	[System.Serializable]
	public class Achieves {
		public Sprite icon;
		public string title;
		public string desc;
		public string id;
		public string type;
		public int requirement;
		public int coins;

	}

	[SerializeField] GameObject achievementPrefab;
	[SerializeField] GameObject achievementContainer;
	[SerializeField] Achieves[] achievementList;
	StatsController stats;

	FileProperties saveProperties;
	/// <summary>
	/// Starts with all flags false, and that stays the state in play when no save properties are
	/// found.
	/// </summary>
	AchievementSettings save = new AchievementSettings ();

	void Awake () {
		LoadSave ();
		LoadAchievements ();
	}

	void LoadSave () {
		saveProperties = XMLFileProperties.FindPropertyWithID ("Achievement Settings");
		// Without save properties the method returns early. The save object keeps its defaults,
		// and SaveAchievements later changes flags in memory only.
		if (saveProperties == null) {
			Debugger.Log ("SAVE FAIL TO LOAD");
			return;
		} else {
			Debugger.Log ("LOADED DATA");
		}
		save = XMLLoader.LoadData (saveProperties.XMLProperties, save, true) as AchievementSettings;
	}



	void LoadAchievements () {
		for (int i = 0; i < achievementList.Length; i++) {
			GameObject achievement = Instantiate (achievementPrefab);
			// Passing false keeps the prefab's local layout instead of its world position under
			// the container.
			achievement.transform.SetParent (achievementContainer.transform, false);

			AchievementEntry entry = achievement.GetComponent<AchievementEntry> ();
			entry.icon.sprite = achievementList [i].icon;
			entry.title.text = achievementList [i].title;
			entry.desc.text = achievementList [i].desc;
			entry.id = achievementList [i].id;
			entry.SetReward (achievementList [i].coins);
			entry.type = achievementList [i].type;
			// requirement must be set before Setup, which copies it into the slider's maximum.
			entry.requirement = achievementList [i].requirement;
			entry.Setup ();
		}
	}

	public bool IsAchieved (string id) {
		// An id that names no property makes GetProperty return null, and this call then throws.
		// The cast also needs the property to be a bool.
		return (bool)save.GetType ().GetProperty (id).GetValue (save, null);
	}

	public void SaveAchievements (string id) {
		// The flag is set in memory before the write, so it stays true for this session even when
		// the write fails or is skipped.
		save.GetType ().GetProperty (id).SetValue (save, true, null);
		// Short-circuiting skips SaveData when no save properties were found.
		if (saveProperties != null && XMLLoader.SaveData (saveProperties.XMLProperties, save, false)) {
			Debugger.Log ("SAVED");
		} else {
			Debugger.Log ("NO SAVED");
		}
	}

}
