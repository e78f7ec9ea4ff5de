/*
 * Measures real elapsed milliseconds since a base mark. The constructor, update and both print
 * methods reset that mark to now.
 */
using UnityEngine;

public class TickTime {
	private float mBaseTime;
	public TickTime() {
		update();
	}
	
	public float getNow() {
		return (Time.realtimeSinceStartup-mBaseTime) * 1000.0f;
	}
	
	public void update() {
		mBaseTime = Time.realtimeSinceStartup;
	}
	
	public void printLast(string name) {
		float now = getNow();
		mBaseTime = Time.realtimeSinceStartup;
	}
	public void printNow(string name) {
		float now = getNow();
		mBaseTime = Time.realtimeSinceStartup;
	}
}
