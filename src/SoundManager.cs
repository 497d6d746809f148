/*
 * Holds the game's named audio clips and turns each play request into a text for AudioOutput.Play:
 * the clip's name, category and priority, plus a parameter and value, the attached transform's
 * name, or a music name. The position and rigidbody arguments never reach that text. Instance is
 * set in Awake, so callers rely on Awake having run first.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;

	public AudioClip obsFinalHole;
	public AudioClip obsIce;
	public AudioClip obsPickupCoin;
	public AudioClip uiAimingReady;
	public AudioClip uiButtonDown;
	public AudioClip uiButtonUp;
	public AudioClip uiLose;
	public AudioClip uiOutfitBoxOne;
	public AudioClip uiOutfitBoxOpen;
	public AudioClip uiOutfitBoxTwo;
	public AudioClip uiOutfitSelect;
	public AudioClip uiWhooshIn;
	public AudioClip uiWhooshOut;
	public AudioClip uiWin;
	public AudioClip uiWinBigWordIn;
	public AudioClip uiWinScreenIn;
	public AudioClip uiWinShotsIn;
	public AudioClip uiWinStar;
	public AudioClip voxWin;
	public AudioClip voxCloseToHole;

	/// <summary>
	/// 0 menu, 1 game, 2 editor; -1 before any music has played.
	/// </summary>
	public int musicState = -1;

	void Awake()
	{
		Instance = this;
	}

	public void PlayClipAtPoint(AudioClip _clip, Vector3 _position, sfxCategory _category, sfxPriority _priority)
	{
		AudioOutput.Play(_clip.name + " " + _category + " " + _priority);
	}

	public void PlayClipAtPoint(AudioClip _clip, Vector3 _position, sfxCategory _category, sfxPriority _priority, string _parameter, float _value)
	{
		AudioOutput.Play(_clip.name + " " + _category + " " + _priority + " " + _parameter + "=" + _value);
	}

	public void PlayClipAtPointAttached(AudioClip _clip, Transform _transform, Rigidbody _rigidbody, sfxCategory _category, sfxPriority _priority)
	{
		AudioOutput.Play(_clip.name + " " + _category + " " + _priority + " on " + _transform.name);
	}

	public void SetMusicState(int _state)
	{
		// Only a change of state plays anything, so repeated calls with the same state stay
		// silent; any value but 0 or 1 is named editor, e.g. 2 or -1.
		if (musicState != _state)
		{
			musicState = _state;
			AudioOutput.Play("music " + (_state == 0 ? "menu" : _state == 1 ? "game" : "editor"));
		}
	}
}
