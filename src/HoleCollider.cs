using UnityEngine;

public class HoleCollider : MonoBehaviour {
	private float playerContactTimer;
	private bool playerCloseBy, playerVoxPlayed;
	
	void Start() {

	}
	
	// Update is called once per frame
	void Update () {
		if (playerCloseBy) {
			playerContactTimer += Time.deltaTime;
			// Fires once per stay, after 0.1s of contact. Exiting resets both the flag and the
			// timer.
			if (!playerVoxPlayed && playerContactTimer > 0.1f) {
				if (GameState.Instance.ball != null) {
					GameState.Instance.ball.GetComponent<Ball>().CloseToFinalHole();			
				}
				playerVoxPlayed = true;
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Ball")) {
			playerCloseBy = true;
			playerContactTimer = 0f;
			GameState.Instance.ball.GetComponent<Ball>().CloseToHole(true);

			//Add a bit more force to finish the hole if speed is low enough BUT not if ball came in quick because of gravity 
			if (other.GetComponent<Rigidbody>()) {
				 //Give more velocity multiplier - from 7m/s down to 0

				float gravityBonusLeft = GameState.Instance.ball.GetComponent<Ball>().distanceTraveled;

				float velocityClampTarget = Mathf.Clamp(ExtensionMethods.Remap(gravityBonusLeft, 0.5f , 1.5f, 7f, 0f), 0f, 15f);

				// Slow enough means under 3 m/s plus the distance bonus, so the threshold ranges
				// from 3 to 18.
				if (other.GetComponent<Rigidbody>().velocity.magnitude < 3f + velocityClampTarget) {
					//Ball is slow enough
					Vector3 tempNormVel = other.GetComponent<Rigidbody>().velocity.normalized;
					// Keeps only the horizontal heading and forces a vertical speed of -1. Any
					// slow ball leaves at about 1 to 1.41 m/s. A ball at rest drops straight down.
					other.GetComponent<Rigidbody>().velocity = new Vector3(tempNormVel.x, -1, tempNormVel.z);
				} else {
					//Too fast! The ball has enough velocity to simply visually roll into the hole (not an easy shot to abuse) - simply slow it down!
					float velocitySlowdowntarget = Mathf.Clamp(ExtensionMethods.Remap(other.GetComponent<Rigidbody>().velocity.magnitude, 3f, 10f, 0.3f, 0f), 0f, 0.5f);
					// The slowdown is clamped to 0..0.5, so the multiplier stays between 0 and
					// 0.5. A fast ball is always at least halved.
					other.GetComponent<Rigidbody>().velocity *= 0.5f - velocitySlowdowntarget;
				}

				other.GetComponent<Ball> ().ignoreForces = true;	
			}
		}
	}

	void OnTriggerExit(Collider other) {
		if (other.CompareTag("Ball")) {
			playerCloseBy = false;
			playerVoxPlayed = false;
			GameState.Instance.ball.GetComponent<Ball>().CloseToHole(false);
		}
	}
}
