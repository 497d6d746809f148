/*
 * Collects and restores a coin. PickedUp plays a sound and burst particles, stops the glow, hides
 * the model, turns off its collider and rotation, and marks it picked up; Reset undoes each of
 * these so the coin can be collected again.
 */
using UnityEngine;

public class Coin : MonoBehaviour {

    public ParticleSystem particles;
    public ParticleSystem particlesGlow;
    public GameObject model;
    public bool pickedUp;

	// Use this for initialization
    void Start() {
        particlesGlow.Play();
	}
	
	// Update is called once per frame
    void Update() {
	}

    /// <summary>
    /// _count is passed on to the sound call as its "count" parameter.
    /// </summary>
    public void PickedUp(int _count) {
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.obsPickupCoin, transform.position, sfxCategory.Obs, sfxPriority.High, "count", _count);
        particles.Play();
        particlesGlow.Stop();
        
        model.GetComponent<MeshRenderer>().enabled = false;
        GetComponent<SphereCollider>().enabled = false;
        model.GetComponent<RotateScript>().rotateY = false;
        pickedUp = true;
    }

    public void Reset() {
        pickedUp = false;
        particles.Stop();
        particlesGlow.Play();
        model.GetComponent<MeshRenderer>().enabled = true;
        GetComponent<SphereCollider>().enabled = true;
        model.GetComponent<RotateScript>().rotateY = true;
    }
}
