/*
 * Loads the player's saved counts into static fields on Awake, keeps the scene's main objects and
 * drives rounds. Reset clears a course and places the ball; GameOver scores stars into the track's
 * goals and shows the game-over screen. SaveBase and WriteTimestamp write values back to
 * PlayerPrefs under the keys Awake reads. PlayAd stores a mode that AdFinished later acts on. The
 * share methods write a PNG before handing it to ShareSheet.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using SA.IOSNative.StoreKit;

/// <summary>
/// The start class: owns the player's saved counts and the scene's main objects, and runs the
/// round (reset, shots, game over), adverts, purchases and sharing.
/// </summary>
public class GameState : MonoBehaviour
{
	public static GameState Instance;

	/// <summary>
	/// Static, so any script can read the state without the instance; Awake resets both, so a new
	/// scene starts from PreLaunch.
	/// </summary>
	public static gameState currentGameState = gameState.PreLaunch;
	public static gameState previousGameState = gameState.PreLaunch;

	public static float screenScale = 1f;
	public static float minScreenLength;
	public static bool landscape;

	public static int currentPathButton;
	public static int gemsCount;
	public static int expCount;
	public static int commonTokenCount;
	public static int rareTokenCount;
	public static int epicTokenCount;
	public static bool pathChestOpened;

	// float.MaxValue means there is no tournament time to beat.
	public static float currentTournamentTime = float.MaxValue;
	public static float currentTournamentTimeDiff;

	public static string persistentDataPath;
	public static string prefabsPath = "Prefabs/";
	public static string charactersPath = "Characters/";
	public static string UITexturesPath = "UI/";

	public static BuildingPieces buildingPieces;

	public GameUI gameUI;
	public GameObject mainCamera;
	public GameObject ball;
	public GameObject floor;
	public GameObject mainMenuScene;
	public AudioMixController mixController;

	public string playerName = "None";
	public int shotsCount;
	public float totalTime;
	public bool editorTesting;
	public float mapTrackPadding = 10f;

	public DateTime timeOfMainChest;
	public DateTime timeOfStarsChest;

	public bool screenshotReady;
	public RenderTexture inGamescreenshotRenderTexture;

	public Costumes costumes;

	/// <summary>
	/// Set by PlayAd and read by AdFinished, so the reward follows the last mode requested.
	/// </summary>
	private int adMode;

	void Awake()
	{
		Instance = this;
		currentGameState = gameState.PreLaunch;
		previousGameState = gameState.PreLaunch;
		persistentDataPath = Application.persistentDataPath;

		gemsCount = PlayerPrefs.GetInt("gems", 0);
		expCount = PlayerPrefs.GetInt("exp", 0);
		commonTokenCount = PlayerPrefs.GetInt("tokensCommon", 0);
		rareTokenCount = PlayerPrefs.GetInt("tokensRare", 0);
		epicTokenCount = PlayerPrefs.GetInt("tokensEpic", 0);
		currentPathButton = PlayerPrefs.GetInt("pathButton", 0);
		pathChestOpened = PlayerPrefs.GetInt("pathChestOpened", 0) == 1;
		playerName = PlayerPrefs.GetString("playerName", "None");

		timeOfMainChest = ReadTimestamp("unbiasedmain");
		timeOfStarsChest = ReadTimestamp("unbiasedstar");

		// buildingPieces is shared statically, while costumes belongs to this instance; Costumes
		// reads its catalogue and PlayerPrefs when it is created.
		buildingPieces = new BuildingPieces();
		costumes = new Costumes();
	}

	void Start()
	{
		// Unity runs Start after Awake, so the saved counts are already loaded when the main menu
		// opens.
		gameUI.ChangeState(gameState.MainMenu);
	}

	public void ChangeGameState(gameState _state)
	{
		currentGameState = _state;
	}

	public void SaveBase()
	{
		PlayerPrefs.SetInt("gems", gemsCount);
		PlayerPrefs.SetInt("exp", expCount);
		PlayerPrefs.SetInt("tokensCommon", commonTokenCount);
		PlayerPrefs.SetInt("tokensRare", rareTokenCount);
		PlayerPrefs.SetInt("tokensEpic", epicTokenCount);
		PlayerPrefs.SetInt("pathButton", currentPathButton);
		PlayerPrefs.SetInt("pathChestOpened", pathChestOpened ? 1 : 0);
		PlayerPrefs.SetString("playerName", playerName);
		PlayerPrefs.Save();
	}

	public void WriteTimestamp(string _key, DateTime _time)
	{
		PlayerPrefs.SetString(_key, _time.ToBinary().ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A chest time that was never written means the chest is ready now.
	/// </summary>
	DateTime ReadTimestamp(string _key)
	{
		long binary;
		// Reads the DateTime.ToBinary string that WriteTimestamp stores; an absent or non-numeric
		// entry falls back to the current unbiased time.
		if (long.TryParse(PlayerPrefs.GetString(_key, string.Empty), out binary))
		{
			return DateTime.FromBinary(binary);
		}
		return UnbiasedTime.Instance.Now();
	}

	/// <summary>
	/// Grows the object from nothing to the scale it has now, on unscaled time.
	/// </summary>
	public IEnumerator EaseIn(GameObject _obj, float _duration)
	{
		// The scale at the time of the call is the end size. With a 1 s duration, the object is at
		// a quarter of that size at 0.5 s.
		Vector3 scale = _obj.transform.localScale;
		float startTime = Time.unscaledTime;
		_obj.transform.localScale = Vector3.zero;

		while (Time.unscaledTime - startTime < _duration)
		{
			_obj.transform.localScale = scale * QuadEaseIn(Time.unscaledTime - startTime, 0f, 1f, _duration);
			yield return null;
		}
		_obj.transform.localScale = scale;
	}

	public IEnumerator BounceIn(GameObject _obj, Vector3 _scale, float _duration, float _delay = 0f)
	{
		// The object stays at zero scale through the delay, then bounces up to _scale, the given
		// size rather than its current one.
		_obj.transform.localScale = Vector3.zero;
		float startTime = Time.unscaledTime;
		while (Time.unscaledTime - startTime < _delay)
		{
			yield return null;
		}

		startTime = Time.unscaledTime;
		while (Time.unscaledTime - startTime < _duration)
		{
			_obj.transform.localScale = _scale * BounceEaseOut(Time.unscaledTime - startTime, 0f, 1f, _duration);
			yield return null;
		}
		_obj.transform.localScale = _scale;
	}

	public static float QuadEaseIn(float t, float b, float c, float d)
	{
		// Eases from b toward b + c over d: t = 0.5 and d = 1 give b + 0.25c.
		t /= d;
		return c * t * t + b;
	}

	public static float BounceEaseOut(float t, float b, float c, float d)
	{
		// Four parabolic arcs: the first reaches c at t/d = 1/2.75, and each later arc dips and
		// returns. The last ends at 7.5625 × (0.125/2.75)² + 0.984375 = 1 when t = d.
		if ((t /= d) < (1 / 2.75f))
			return c * (7.5625f * t * t) + b;
		else if (t < (2 / 2.75f))
			return c * (7.5625f * (t -= (1.5f / 2.75f)) * t + .75f) + b;
		else if (t < (2.5f / 2.75f))
			return c * (7.5625f * (t -= (2.25f / 2.75f)) * t + .9375f) + b;
		else
			return c * (7.5625f * (t -= (2.625f / 2.75f)) * t + .984375f) + b;
	}

	public int GetExpLevel(int _exp)
	{
		// Every 100 exp is one level, starting at 1: 250 exp is level 3, with progress "50/100".
		return 1 + _exp / 100;
	}

	public string GetExpProgress(int _exp)
	{
		return (_exp % 100) + "/100";
	}

	public IEnumerator ChangePlayerNameCoroutine(string _name, bool _notify)
	{
		// A null, empty or all-space name shows a dialogue and changes nothing; otherwise the
		// trimmed name is kept and saved.
		string newName = (_name ?? string.Empty).Trim();
		if (newName.Length == 0)
		{
			gameUI.ShowDialogue("Change name", "Please enter a name.");
			yield break;
		}

		playerName = newName;
		SaveBase();

		if (_notify)
		{
			gameUI.UIChangeName.GetComponent<UIChangeName>().NameChanged();
		}
	}

	/// <summary>
	/// A restart of the loaded course: the round's counters, its obstacles, the floor and, when
	/// asked, the ball on the Start piece.
	/// </summary>
	public void Reset(bool _resetBall)
	{
		shotsCount = 0;
		totalTime = 0f;

		foreach (GameObject piece in TrackManager.Instance.trackObjects)
		{
			// Inactive children are included, so hidden coins, ice and boxes are reset too.
			foreach (Coin coin in piece.GetComponentsInChildren<Coin>(true)) coin.Reset();
			foreach (Ice ice in piece.GetComponentsInChildren<Ice>(true)) ice.Reset();
			foreach (CardboardBox box in piece.GetComponentsInChildren<CardboardBox>(true)) box.Reset();
		}

		floor.SetActive(true);

		if (_resetBall)
		{
			// The ball's velocity is cleared and the ball unparented before it is moved, so it
			// starts still and in world space.
			ResetCharacter(true);
			ball.SetActive(true);
			GameObject start = TrackManager.Instance.trackObjects.Find(o => o.name == "Start");
			// The ball sits half a unit above the piece named Start, or at the origin when the
			// course has no such piece.
			ball.transform.position = start != null ? start.transform.position + Vector3.up * 0.5f : Vector3.zero;
		}
	}

	public void ResetCharacter(bool _resetRotation)
	{
		Rigidbody body = ball.GetComponent<Rigidbody>();
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
		body.constraints = RigidbodyConstraints.None;
		ball.transform.SetParent(null);
		if (_resetRotation)
		{
			body.rotation = Quaternion.identity;
		}
	}

	public IEnumerator UpdateShotsCountTextDelayed(float _delay)
	{
		// Uses scaled time, so the wait stretches or stops with Time.timeScale; the count shown is
		// the value at the end of the wait.
		yield return new WaitForSeconds(_delay);
		gameUI.UIGame.GetComponent<UIGame>().shotsText.text = shotsCount.ToString();
	}

	/// <summary>
	/// The end of a round. On a completed in-game course the first star is for finishing, the
	/// second for par or better, the third for the course's time (Default) or every carrot
	/// (PickAll); a star is newly earned when this round earns it for the first time.
	/// </summary>
	public void GameOver(gameOverReason _reason)
	{
		bool[] earned = new bool[3];
		bool[] newly = new bool[3];

		TrackManager.Track level = TrackManager.Instance.GetInGameTrackWithId(TrackManager.currentTrackId);
		// Stars are scored only for a completed in-game course that the track list knows; any
		// other ending sets all three stars and newly flags to false.
		if (_reason == gameOverReason.Completed && TrackManager.currentTrackType == levelType.InGame && level != null)
		{
			earned[0] = true;
			// With par 3, four shots miss the second star, and three or fewer earn it.
			earned[1] = shotsCount <= level.par;
			if (level.levelMode == LevelMode.Default)
				earned[2] = totalTime <= level.time;
			else
				earned[2] = TrackManager.Instance.GetPickedUpCoinsCount() >= buildingPieces.GetBuildingPiece("Coin", pieceType.Obstacle).currentCount;

			for (int i = 0; i < 3; i++)
			{
				newly[i] = earned[i] && !level.goalUnlocked[i];
				// A goal once unlocked stays unlocked; newly is true only for a goal that was
				// locked before this round.
				level.goalUnlocked[i] = level.goalUnlocked[i] || earned[i];
			}
			TrackManager.Instance.SaveGoals();
		}

		UIGameOver gameOver = gameUI.UIGameOver.GetComponent<UIGameOver>();
		gameOver.SetStars(earned[0], earned[1], earned[2]);
		gameOver.SetNewlyUnlocked(newly[0], newly[1], newly[2]);
		gameOver.SetGameOverReason(_reason);

		gameUI.ChangeState(gameState.GameOver);
	}

	public void PlayAd(int _mode)
	{
		adMode = _mode;
		AdNetwork.Show("chest " + _mode);
		gameUI.UIDebugAd.SetActive(true);
	}

	/// <summary>
	/// Mode 0 and 1 make that chest ready now; mode 2 is an advert chest, opened as a basic one.
	/// </summary>
	public void AdFinished()
	{
		if (adMode == 0 || adMode == 1)
		{
			DateTime now = UnbiasedTime.Instance.Now();
			if (adMode == 0)
			{
				timeOfMainChest = now;
				WriteTimestamp("unbiasedmain", now);
			}
			else
			{
				timeOfStarsChest = now;
				WriteTimestamp("unbiasedstar", now);
			}
			gameUI.UIChestInfo.GetComponent<UIChestInfo>().openTime = now;
		}
		else if (adMode == 2)
		{
			gameUI.UIMap.GetComponent<UIMap>().OpenChest(0, 2);
		}
	}

	public void PurchaseItem(string _iapId)
	{
		PurchaseResult result = PaymentManager.Instance.BuyProduct(_iapId);
		// A failed purchase shows a dialogue and unlocks nothing.
		if (!result.IsSucceeded)
		{
			gameUI.ShowDialogue("Purchase failed", "The purchase could not be completed.");
			return;
		}

		foreach (costumeType type in Enum.GetValues(typeof(costumeType)))
		{
			for (int i = 0; i < costumes.GetCostumesCount(type); i++)
			{
				Costumes.Costume costume = costumes.GetCostumeById(type, i);
				// Every costume in every slot with this purchase id is unlocked, so one purchase
				// can unlock several costumes.
				if (costume.iap_id == _iapId)
				{
					costume.unlocked = true;
				}
			}
		}
		costumes.SaveCostumes();
		if (gameUI.UICostumes.activeSelf)
		{
			gameUI.UICostumes.GetComponent<UICostumes>().Refresh();
		}
	}

	/// <summary>
	/// 0 shares the round's screenshot, 1 a capture of the screen. Both are blank here: there is
	/// no renderer.
	/// </summary>
	public void ShareImage(int _kind)
	{
		Texture source = _kind == 0 ? inGamescreenshotRenderTexture : null;
		// Kind 0 takes the render texture's size when one is set; every other case uses the screen
		// size.
		Texture2D image = new Texture2D(source != null ? source.width : Screen.width, source != null ? source.height : Screen.height);
		string path = Path.Combine(persistentDataPath, _kind == 0 ? "share_round.png" : "share_screen.png");
		Directory.CreateDirectory(persistentDataPath);
		File.WriteAllBytes(path, image.EncodeToPNG());
		screenshotReady = true;
		ShareSheet.Share("Look at my mini golf ball!", path);
	}

	public void ShareLevelCode(int _trackId, string _code)
	{
		// The code is shared in upper case: "ab12" becomes "AB12".
		ShareSheet.Share("Play my mini golf course! Its code is " + _code.ToUpper(), null);
	}
}
