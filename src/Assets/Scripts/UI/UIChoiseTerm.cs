/*
 * An empty MonoBehaviour whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class UIChoiseTerm : MonoBehaviour {

    public UIChoiseTerm()
    {}
    
    void Start () {
    }
	
	void Update () {
	
	}
}
