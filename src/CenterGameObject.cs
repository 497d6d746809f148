using UnityEngine;

public class CenterGameObject : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	    // Runs in Awake, so the object is already at the world origin before any Start.
	    transform.position = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
