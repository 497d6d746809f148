/*
 * Hides its own object one unscaled second after being enabled, then calls GameState's AdFinished.
 */
using UnityEngine;

public class UIDebugAd : MonoBehaviour 
{
	private float startTime;

	void OnEnable()
	{
		startTime = Time.unscaledTime;
	}

	void Update()
	{
		if(Time.unscaledTime - startTime > 1f)
		{
			gameObject.SetActive(false);
			GameState.Instance.AdFinished();
		}
	}
}
