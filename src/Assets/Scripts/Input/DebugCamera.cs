/*
 * Provides a free-fly camera driven by keyboard and mouse, plus a subclass that removes itself on
 * wake. CameraUnit keeps its own Euler angles in mMouseRotation, moves the transform in local
 * space each frame and then calls updateImpl. Pressing E toggles a mode where only updateImpl
 * runs.
 */
using UnityEngine;

public class CameraUnit : MonoBehaviour
{
	/// <summary>
	/// Toggled by E. While true, the built-in movement and rotation are skipped.
	/// </summary>
	bool mIsFreeCursor = false;
	
	// カメラの方向係数
	public float cHorizontalFactor = 6.0f;
	public float cVerticalFactor = 6.0f;
	public float cElevationFactor = 3.0f;
	
	// マウス移動の係数
	public float cMouseSensitivityX = 3f;
	public float cMouseSensitivityY = 3f;
	// カメラのロットの移動係数
	public float cKeypadSensitivity = 0.13f;
	
	public float minimumX = -180f;
	public float maximumX = 180f;
	public float minimumY = -60f;
	public float maximumY = 60f;

	/// <summary>
	/// Last random shake offset; Update undoes it before applying a new one, so the shake does not
	/// drift the camera.
	/// </summary>
	public Vector2		mShake = Vector2.zero;

	// カメラ座標
	protected Vector3 mMouseRotation = Vector3.zero;
	
	void Awake()
	{
		// Starts turned 180 degrees around the vertical axis; R resets this to zero.
		mMouseRotation.y = 180f;
		awakeImpl();
	}
	
	void Update()
	{
		// TOGGLE CONTROL SCHEME
		if (Input.GetKeyDown(KeyCode.E)) {
			mIsFreeCursor ^= true;
		}

		if (mIsFreeCursor) {
			updateImpl();
			return;
		}
		
		if (Input.GetKeyDown(KeyCode.R)) {
			mMouseRotation = Vector3.zero;
		}

		// カメラの位置
		Vector3 km = new Vector3((Input.GetKey(KeyCode.D) ? 1 : 0) - (Input.GetKey(KeyCode.A) ? 1 : 0),
								 (Input.GetKey(KeyCode.Z) ? 1 : 0) - (Input.GetKey(KeyCode.X) ? 1 : 0),
								 (Input.GetKey(KeyCode.W) ? 1 : 0) - (Input.GetKey(KeyCode.S) ? 1 : 0));
		
		// LeftShift で低速、Space で高速
		float kf = 0.02f * (Input.GetKey(KeyCode.LeftShift) ? 0.1f
							: Input.GetKey(KeyCode.Space) ? 3f : 1f);

		// Example: holding D alone moves 6 * 0.02 = 0.12 units right per frame, 0.012 with
		// LeftShift and 0.36 with Space. LeftShift wins when both are held.
		km.x *= cHorizontalFactor * kf;
		km.y *= cElevationFactor * kf;
		km.z *= cVerticalFactor * kf;

		// カメラを移動 
		transform.Translate(km);
		
		// While Q is held, the camera jitters by up to 0.2 in x and y each frame, after taking
		// back the previous jitter.
		if (Input.GetKey(KeyCode.Q)) {
			transform.Translate(-mShake);
			mShake = new Vector2(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f));
			transform.Translate(mShake);
		}
		
		// アングルの変更
		mMouseRotation.y += Input.GetAxis("Mouse X") * cMouseSensitivityX;
		// Mouse Y is subtracted so that moving the mouse up pitches the view up.
		mMouseRotation.x -= Input.GetAxis("Mouse Y") * cMouseSensitivityY;
		
		// 矢印
		if (Input.GetKey(KeyCode.Keypad8)) {
			mMouseRotation.x -= cKeypadSensitivity;
		}
		if (Input.GetKey(KeyCode.Keypad5)) {
			mMouseRotation.x += cKeypadSensitivity;
		}
		if (Input.GetKey(KeyCode.Keypad6)) {
			mMouseRotation.y += cKeypadSensitivity;
		}
		if (Input.GetKey(KeyCode.Keypad4)) {
			mMouseRotation.y -= cKeypadSensitivity;
		}
		if (Input.GetKey(KeyCode.RightShift)) {
			// RightShift moves the pitch 10 percent of the remaining way toward -45 degrees each
			// frame.
			mMouseRotation.x = Mathf.Lerp(mMouseRotation.x, -45f, 0.1f);
		}
			
		// The full angles are written every frame, so any rotation set elsewhere is overwritten.
		transform.localEulerAngles = mMouseRotation;
		
		updateImpl();
	}
	
	protected virtual void awakeImpl()
	{
	}
	
	protected virtual void updateImpl()
	{
	}
}

public class DebugCamera : CameraUnit
{
	public DebugCamera() : base() {}
	
	protected override void awakeImpl()
	{
		// Destroys its game object on wake, so none of the camera controls stay in the scene.
		Destroy(gameObject);
	}
	
	protected override void updateImpl()
	{
	}
	
	public void startDebugCamera(Camera cam)
	{
	}
}
