/*
 * Makes the object jump on each click or tap and fall back under per-frame gravity, resting at y
 * 0.
 */
using UnityEngine;

public class iOSTest : MonoBehaviour {

	private Transform mTransform;
	private Vector3 velocity = Vector3.zero;

	// Use this for initialization
	void Start () {
		mTransform = transform;
		SaveDataManager.loadConfigData ();
		Application.targetFrameRate = 60;
	}

	// Update is called once per frame
	void Update () {
	    if(Input.GetMouseButtonDown(0)) {
			velocity = new Vector3(0f, 0.3f, 0f);
		}
		mTransform.position = mTransform.position + velocity;
		// With a 0.3 jump and 0.03 gravity, the peak is about 1.65 after ten frames.
		velocity.y += -0.03f;
		if(mTransform.position.y <= 0f) {
			mTransform.position = new Vector3(mTransform.position.x, 0f, mTransform.position.z);
			velocity = Vector3.zero;
		}
	}
}
