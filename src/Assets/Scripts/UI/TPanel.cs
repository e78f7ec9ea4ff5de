/*
 * Wraps a GameObject and caches its Transform so that callers can move it and show or hide it; the
 * constructor applies the active state, active by default.
 */
using UnityEngine;

public class TPanel {

    private GameObject mEntity;
    private Transform mTransform;

    public TPanel(GameObject _entity, bool active = true) {
        mEntity = _entity;
        mTransform = mEntity.transform;
        setActive(active);
    }
    
    public void setPos(Vector3 pos) {
        mTransform.position = pos;
    }

    public void setActive(bool b) {
        mEntity.SetActive(b);
    }

    public bool isActive() {
        // activeSelf reports only this object's own flag, even when a parent is inactive.
        return mEntity.activeSelf;
    }
}
