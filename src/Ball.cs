/*
 * Holds the ball's round flags, plays the close-to-hole voice clip, dresses its body in the
 * equipped costumes and collects a coin when it enters that coin's trigger.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
	// Where the costumes' models sit.
	public GameObject body;
	public float distanceTraveled;
	public bool ignoreForces;
	public bool closeToHole;

	public void CloseToHole(bool _close)
	{
		closeToHole = _close;
	}

	public void CloseToFinalHole()
	{
		SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.voxCloseToHole, transform.position, sfxCategory.Vox, sfxPriority.Top);
	}

	public void EquipCurrentCostume()
	{
		GameState.Instance.costumes.EquipCurrentCostume(body);
	}

	void OnTriggerEnter(Collider other)
	{
		Coin coin = other.GetComponent<Coin>();
		if (coin != null && !coin.pickedUp)
		{
			// The coin is numbered one past those already picked up: with two collected, it gets
			// 3.
			coin.PickedUp(TrackManager.Instance.GetPickedUpCoinsCount() + 1);
		}
	}
}
