using UnityEngine;

/// <summary>
/// The game camera: a pivot that eases toward its target position, yaw and zoom, with a shake on
/// top. Portrait screens need the camera further away than landscape ones to show the same course.
/// </summary>
public class MainCamera : MonoBehaviour
{
	public bool snapZoom;
	public float zoom;
	public float angleY;

	private float targetZoom;
	private float targetAngleY;
	private Vector3 targetPosition;
	private float shakeStrength;
	private float shakeTime;
	private float shakeDecay;

	public void InitZoom(bool _snap)
	{
		targetZoom = GameState.landscape ? 12f : 18f;
		if (_snap || snapZoom)
		{
			zoom = targetZoom;
			snapZoom = false;
		}
	}

	/// <summary>
	/// The editor's view: from above the course's start, unless the position is kept (coming back
	/// from testing a course).
	/// </summary>
	public void Init(bool _keepPosition)
	{
		if (!_keepPosition)
		{
			MoveTo(Vector3.zero, true);
			SetCameraAngleY(0f, true);
		}
		InitZoom(true);
	}

	public void MoveTo(Vector3 _position, bool _instant)
	{
		targetPosition = _position;
		if (_instant)
		{
			transform.position = _position;
		}
	}

	public void SetCameraAngleY(float _angle, bool _instant)
	{
		targetAngleY = _angle;
		if (_instant)
		{
			angleY = _angle;
		}
	}

	public void Shake(float _strength, float _duration, float _decay)
	{
		shakeStrength = _strength;
		shakeTime = _duration;
		shakeDecay = _decay;
	}

	void Update()
	{
		float t = Time.unscaledDeltaTime * 5f;
		transform.position = Vector3.Lerp(transform.position, targetPosition, t);
		angleY = Mathf.Lerp(angleY, targetAngleY, t);
		zoom = Mathf.Lerp(zoom, targetZoom, t);

		Vector3 shake = Vector3.zero;
		if (shakeTime > 0f)
		{
			shakeTime -= Time.unscaledDeltaTime;
			shakeStrength *= 1f - shakeDecay * Time.unscaledDeltaTime;
			shake = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * shakeStrength * 0.01f;
		}
		transform.rotation = Quaternion.Euler(45f + shake.y, angleY + shake.x, 0);
	}
}
