/*
 * Cycles a single promo icon through parallel url and icon arrays, skipping promos the player
 * already opened (remembered in PlayerPrefs), and destroys itself once all have been opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class Promo : MonoBehaviour {

	public string[] url;
	public Sprite[] icon;

	private int index = 0;

	void Start () {

		index = Random.Range (0, url.Length);

		this.GetComponent<Image> ().sprite = icon [index];

		// Advancing right after the random pick means the first icon shown is the one after the
		// random index, or an unopened one.
		Next ();

	}

	public void GoPromo(){
		SoundController.instance.PlayClick ();
		MyAnalytics.LogClick ("GOPROMO_" + index);
		Application.OpenURL (url [index]);
		// Marks this promo as opened so Next skips it now and in later sessions.
		PlayerPrefs.SetInt ("promo_" + index, 1);

		Next ();
	}

	private void Next(){
		
		index++;

		if(index >= url.Length){
			index = 0;
		}

		if (PlayerPrefs.GetInt ("promo_" + index, 0) == 1) {

			bool wegot = true;

			// Searches from index 0 for the first unopened promo rather than continuing from the
			// current one.
			for (int i = 0; i < url.Length; i++) {
				if (PlayerPrefs.GetInt ("promo_" + i, 0) == 0) {
					index = i;
					wegot = false;
					break;
				}
			}

			if (wegot) {
				Destroy (this.gameObject);
				return;
			}
		}

		this.GetComponent<Image> ().sprite = icon [index];
	}
}
