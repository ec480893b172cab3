/*
 * Downloads a promo description on Awake, expecting comma-separated text: an id, a link and an
 * image URL. If that id was never accepted and an image URL is given, it downloads the image into
 * the Image and reveals the first child. Close and GoDownload record the player's answer under the
 * id in PlayerPrefs (2 or 1), log it and destroy the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PromoLoader : MonoBehaviour {

	private string rateurl;
	private string id;
	private string imgurl;

	[SerializeField]
	private string promourl;
	[SerializeField]
	private Image img;

	void Awake(){
		StartCoroutine (LoadPromo());
	}

	public void Close(){
		MyAnalytics.LogClick ("NoPromo_" + id);
		// Storing 2 does not suppress the promo: LoadPromo only skips ids stored as 1.
		PlayerPrefs.SetInt (id, 2);
		Destroy (this.gameObject);
	}

	public void GoDownload(){
		MyAnalytics.LogClick ("YesPromo_" + id);
		PlayerPrefs.SetInt (id, 1);
		Application.OpenURL (rateurl);
		Destroy (this.gameObject);
	}

	IEnumerator LoadPromo(){

		WWW hs_get = new WWW(promourl);

		yield return hs_get;

		// On a request error nothing is shown and the child stays as it was.
		if (hs_get.error != null) {

		} else {
			if (hs_get.text.Length <= 0 || hs_get.text == string.Empty) {
				yield return null;
			} else {
				
				// Only the first three comma-separated fields are read; any further fields are
				// ignored.
				string[] rows = hs_get.text.Split(new char[] {','});

				id = rows[0];
				rateurl = rows[1];
				imgurl = rows[2];

				if (PlayerPrefs.GetInt(id,0) != 1 && imgurl.Length > 0) {

					StartCoroutine("LoadImg");
				}
			}
		}

	}

	IEnumerator LoadImg() {

		// The texture starts at the Image's rect size; LoadImageIntoTexture then resizes it to the
		// downloaded image.
		Texture2D texture = new Texture2D((int)img.GetComponent<RectTransform> ().rect.width, (int)img.GetComponent<RectTransform> ().rect.height);
		WWW www = new WWW(imgurl);

		yield return www;

		if (www.error != null) {
			yield break;
		}
		www.LoadImageIntoTexture(texture);
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
		img.sprite = sprite;
		// Revealing the child only after the sprite is set keeps the promo hidden until its image
		// is ready.
		this.gameObject.transform.GetChild (0).gameObject.SetActive (true);
	}
}
