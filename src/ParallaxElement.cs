/*
 * Scrolls an object leftwards across the camera view with SmoothDamp, then wraps it back to just
 * past the right edge with a fresh random speed, looping forever.
 */
using UnityEngine;

public class ParallaxElement : MonoBehaviour {
	private Vector3 start;
	private Vector3 end;
	
	[SerializeField]
	private float speed = 0.005f;

	private float smoothTime = 0.3F;
	private Vector3 velocity = Vector3.zero;

	void Start () {
		Bounds bounds = Helpers.OrthographicBounds ();
		// end and start lie 2 units beyond the left and right view edges at the object's own y and
		// z, so the wrap happens off screen.
		end = new Vector3(bounds.center.x-bounds.extents.x -2, this.transform.position.y,this.transform.position.z);
		start = new Vector3(bounds.center.x+bounds.extents.x +2, this.transform.position.y,this.transform.position.z);
		RandomSpeed ();
	}

	void Update () {
		   this.transform.position = Vector3.SmoothDamp (this.transform.position, end, ref velocity, smoothTime, speed); 
		// The 1-unit margin triggers the wrap before SmoothDamp's slow final approach to end.
		if (this.transform.position.x <= end.x + 1) {
			this.transform.position = start;
			RandomSpeed ();
		}
	}

	private void RandomSpeed(){
		// Overwrites the serialized speed on Start, so the inspector value never takes effect;
		// used as SmoothDamp's max speed.
		speed = Random.Range (0.05f,0.1f);
	}
}
