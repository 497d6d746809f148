/*
 * Remembers a box's pose at Start; Reset puts the box back there and zeroes its Rigidbody's linear
 * and angular velocity.
 */
using UnityEngine;

public class CardboardBox : MonoBehaviour {

    Vector3 position;
    Quaternion rotation;

	// Use this for initialization
    void Start() {

        UpdatePosRot();
    
	}
	
	// Update is called once per frame
    void Update() {
	
	}

    public void Reset() {
        gameObject.transform.position = position;
        gameObject.transform.rotation = rotation;
        ResetRigidbody();
    }

    public void ResetRigidbody() {
        gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    /// <summary>
    /// Call after moving the box so later resets use the new pose.
    /// </summary>
    public void UpdatePosRot() {
        position = gameObject.transform.position;
        rotation = gameObject.transform.rotation;
    }


}
