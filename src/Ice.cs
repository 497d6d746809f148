/*
 * Breakable ice obstacle. A collision with at least one contact point breaks it: it plays the ice
 * sound and particles, hides every block mesh and disables the collider, so objects pass through.
 * Reset undoes all of this and clears the broken flag.
 */
using UnityEngine;

public class Ice : MonoBehaviour
{
	public ParticleSystem particles;
	public GameObject[] iceBlocks;
	public GameObject iceCollider;
	
	public bool broken;

	void OnCollisionEnter(Collision collision)
    {
        Debug.Log("OnCollisionEnter");
        if (collision.contacts.Length > 0)
        {
        	Break();
        }
    }

	public void Break()
	{
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.obsIce, transform.position, sfxCategory.Obs, sfxPriority.Medium);
        
        particles.Play();
		for(int i = 0; i < iceBlocks.Length; i++)
		{
			iceBlocks[i].GetComponent<MeshRenderer>().enabled = false;
		}
		iceCollider.GetComponent<BoxCollider>().enabled = false;
		broken = true;
	}

	public void Reset()
	{
		broken = false;
		particles.Stop();
		for (int i = 0; i < iceBlocks.Length; i++)
		{
			iceBlocks[i].GetComponent<MeshRenderer>().enabled = true;
		}
		iceCollider.GetComponent<BoxCollider>().enabled = true;
	}
}
