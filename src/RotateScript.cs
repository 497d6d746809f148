using UnityEngine;

public class RotateScript : MonoBehaviour
{
	public bool rotateY = true;

	void Update()
	{
		// Half a turn a second about Y while rotateY is set.
		if (rotateY)
		{
			transform.Rotate(0, 180f * Time.deltaTime, 0);
		}
	}
}
