/*
 * Saves the rendered screen as a PNG when Ctrl+P, SysReq, Print or ScrollLock is pressed, or when
 * SnapShot is called. The capture runs as a coroutine so that it can read the finished frame.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Diagnostics;

public class ScreenCapturer : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		// sysreq, printscreen, scrolllock, ((right or left)ctrl +  p)
		if(((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.P))
		       || Input.GetKeyDown(KeyCode.SysReq) || Input.GetKeyDown(KeyCode.Print) || Input.GetKeyDown(KeyCode.ScrollLock))
		{
			SnapShot();
		}
	}

	public void SnapShot()
	{
		// Started by name, so the coroutine method must keep the name SnapShotScreen.
		StartCoroutine("SnapShotScreen");
	}

	private IEnumerator SnapShotScreen()
	{
		// ReadPixels needs the frame fully rendered, hence the wait until the end of the frame.
		yield return new WaitForEndOfFrame();

		var width = Screen.width;
		var height = Screen.height;
		var tex = new Texture2D(width, height, TextureFormat.RGB24, false);

		// Read screen contents into the texture
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		Destroy(tex);
		// Scans down for the highest existing snapshot number and writes the next one. If the
		// highest is snapshot003.png, it writes snapshot004.png. If none exist, the loop reaches 0
		// and writes snapshot001.png. Paths are relative to the working directory.
		for(int i=999;i>=0;i--) {
			if(File.Exists("snapshot"+i.ToString("D3")+".png") || i==0) {
				var filename = "snapshot"+(i+1).ToString("D3")+".png";
				File.WriteAllBytes(filename, bytes);
				UnityEngine.Debug.Log("ScreenShot captured to '"+filename+"'");
				break;
			}
		}
	}
}
