/*
 * Bundles a GameObject with its Transform, filled in from either one.
 */
using UnityEngine;

public class Entity {
	public GameObject		obj;
	public Transform		t;
	public Entity( GameObject _obj ) {
		obj = _obj;
		t = obj.transform;
	}
	public Entity( Transform _t ) {
		t = _t;
		obj = t.gameObject;
	}
}
