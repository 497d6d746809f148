/*
 * Keeps the in-game courses in memory, reads and writes the player's and downloaded courses as
 * text files, and builds the chosen course in the scene. Awake loads numbered Resources tracks,
 * giving each the id inGameIdBase plus its number and its goals and rating from PlayerPrefs, which
 * SaveGoals writes back. TrackSelected sets the static current id and type, clears the scene,
 * picks the course data and builds it unless editing. BuildTrack and ClearTrack keep trackObjects
 * and the building-piece counts in step. Server supplies votes and course texts for the download
 * and rating flows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using TMPro;
using PrileZoNetwork;

/// <summary>
/// Loads, plays and saves courses. Every course is one plain text: a header of "key=value" lines
/// (name, code, mode, par, time), then a line per piece: building-piece name, piece type, position
/// x y z and rotation x y z. In-game courses ship in Resources/Tracks/; the player's courses are
/// editor_track_NNNNNN.txt files and downloaded ones downloaded/ID.txt, under persistentDataPath.
/// </summary>
public class TrackManager : MonoBehaviour
{
	public static TrackManager Instance;

	public static int currentTrackId = -1;
	public static levelType currentTrackType = levelType.InGame;

	// In-game course ids start here, apart from the ids of the player's and downloaded courses.
	const int inGameIdBase = 1000000;

	public class Track
	{
		public int id;
		public string name = string.Empty;
		public string code = string.Empty;
		public int par = 1;
		public float time;
		public int rating;
		public bool[] goalUnlocked = new bool[3];
		public LevelMode levelMode;
		public List<string> pieces = new List<string>();
	}

	public bool goodBadTrack;
	public bool tournamentTrack;
	public Track currentGoodBadTrack;
	public Track currentTrackData = new Track();
	public List<int> testedLevelIds = new List<int>();
	public int currentUpvotes;
	public int currentDownvotes;

	public List<Track> inGameTracks = new List<Track>();
	public List<GameObject> trackObjects = new List<GameObject>();

	void Awake()
	{
		Instance = this;

		// Loads track01, track02 and so on; the first missing number ends the list, so a gap hides
		// every later course.
		for (int i = 1; ; i++)
		{
			TextAsset text = Resources.Load<TextAsset>("Tracks/track" + i.ToString("D2"));
			if (text == null)
				break;
			Track track = ParseTrack(text.text);
			track.id = inGameIdBase + i;
			track.rating = PlayerPrefs.GetInt("rating_" + track.id, 0);
			for (int g = 0; g < 3; g++)
			{
				track.goalUnlocked[g] = PlayerPrefs.GetInt("goal_" + track.id + "_" + g, 0) == 1;
			}
			inGameTracks.Add(track);
		}

		// SaveGoals stores the ids comma-joined; empty entries are dropped, but an entry that is
		// not a number makes int.Parse throw.
		foreach (string id in PlayerPrefs.GetString("testedLevelIds", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			testedLevelIds.Add(int.Parse(id));
		}
	}

	public static Track ParseTrack(string _text)
	{
		Track track = new Track();
		foreach (string raw in _text.Split('\n'))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.Length == 0)
				continue;
			// A line with no '=' is a piece line. A header line splits at its first '=', so a name
			// may itself contain '='. Unknown keys are ignored, and missing keys keep the Track
			// defaults: par 1, empty name and code.
			if (eq < 0)
			{
				track.pieces.Add(line);
				continue;
			}
			string value = line.Substring(eq + 1).Trim();
			switch (line.Substring(0, eq).Trim())
			{
				case "name": track.name = value; break;
				case "code": track.code = value; break;
				// Enum.Parse throws on an unknown mode name, as the number parses below do on bad
				// numbers; time uses the invariant culture so "1.5" reads the same on every
				// device.
				case "mode": track.levelMode = (LevelMode)Enum.Parse(typeof(LevelMode), value); break;
				case "par": track.par = int.Parse(value); break;
				case "time": track.time = float.Parse(value, CultureInfo.InvariantCulture); break;
			}
		}
		return track;
	}

	/// <summary>
	/// Writes the five header keys ParseTrack reads, then the piece lines unchanged; time uses the
	/// invariant culture so it parses back.
	/// </summary>
	public static string FormatTrack(Track _track)
	{
		StringBuilder text = new StringBuilder();
		text.Append("name=").Append(_track.name).Append('\n');
		text.Append("code=").Append(_track.code).Append('\n');
		text.Append("mode=").Append(_track.levelMode).Append('\n');
		text.Append("par=").Append(_track.par).Append('\n');
		text.Append("time=").Append(_track.time.ToString(CultureInfo.InvariantCulture)).Append('\n');
		foreach (string piece in _track.pieces)
		{
			text.Append(piece).Append('\n');
		}
		return text.ToString();
	}

	/// <summary>
	/// Downloaded courses go to downloaded/ID.txt; every other type maps to editor_track_ plus the
	/// id padded to six digits, e.g. id 42 gives editor_track_000042.txt.
	/// </summary>
	public static string GetTrackPath(int _id, levelType _type)
	{
		if (_type == levelType.Downloaded)
			return Path.Combine(GameState.persistentDataPath, "downloaded", _id + ".txt");
		return Path.Combine(GameState.persistentDataPath, "editor_track_" + _id.ToString("D6") + ".txt");
	}

	/// <summary>
	/// The player's courses of a type: WIP ones have no code, Shared ones have one.
	/// </summary>
	public List<Track> GetCustomTracks(levelType _type)
	{
		List<Track> tracks = new List<Track>();
		// The id 0 only serves to get the type's folder from the path.
		string folder = Path.GetDirectoryName(GetTrackPath(0, _type));
		if (!Directory.Exists(folder))
			return tracks;

		List<string> files = new List<string>(Directory.GetFiles(folder, _type == levelType.Downloaded ? "*.txt" : "editor_track_*.txt"));
		files.Sort(StringComparer.Ordinal);
		foreach (string file in files)
		{
			int id;
			// The id is what remains of the file name once editor_track_ is removed; a name that
			// leaves no integer is skipped.
			if (!int.TryParse(Path.GetFileNameWithoutExtension(file).Replace("editor_track_", string.Empty), out id))
				continue;
			Track track = ParseTrack(File.ReadAllText(file));
			track.id = id;
			// Downloaded takes every file; otherwise a course with a code counts as Shared and one
			// without as WIP, so the editor files are split between those two types.
			if (_type == levelType.Downloaded || (_type == levelType.Shared) == (track.code.Length > 0))
				tracks.Add(track);
		}
		return tracks;
	}

	public void SaveTrack(Track _track, levelType _type)
	{
		string path = GetTrackPath(_track.id, _type);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, FormatTrack(_track));
	}

	public void TrackSelected(int _id)
	{
		TrackSelected(_id, false, false, levelType.InGame, false, false);
	}

	public void TrackSelected(int _id, bool _custom, bool _edit, levelType _type, bool _goodBad, bool _tournament)
	{
		currentTrackId = _id;
		currentTrackType = _type;
		goodBadTrack = _goodBad;
		tournamentTrack = _tournament;

		ClearTrack();

		Track track = null;
		// The test course from DownloadTestPack is used only when its id matches. Otherwise InGame
		// courses come from memory and others from their file, and a missing file or unknown id
		// leaves an empty Track.
		if (_goodBad && currentGoodBadTrack != null && currentGoodBadTrack.id == _id)
			track = currentGoodBadTrack;
		else if (_type == levelType.InGame)
			track = GetInGameTrackWithId(_id);
		else if (File.Exists(GetTrackPath(_id, _type)))
			track = ParseTrack(File.ReadAllText(GetTrackPath(_id, _type)));

		currentTrackData = track ?? new Track();
		// The id is set even on a fresh empty Track, so a later SaveTrack writes to this id's
		// path.
		currentTrackData.id = _id;

		if (_type == levelType.InGame)
		{
			// The path button is the course's index in inGameTracks, or -1 if the id is not there.
			GameState.currentPathButton = GetInGameTrackNumber(_id);
		}

		if (!_edit)
		{
			BuildTrack();
		}

		GameState.Instance.gameUI.ChangeState(_edit ? gameState.Editor : gameState.Game);
	}

	/// <summary>
	/// Puts the current course's pieces in the scene, each counted in its building piece.
	/// </summary>
	public void BuildTrack()
	{
		foreach (string line in currentTrackData.pieces)
		{
			// A piece line splits on spaces into name, type and six numbers, e.g. "NAME Decoration
			// 0 0 5 0 90 0" puts the piece at (0, 0, 5) turned 90 degrees about Y.
			string[] p = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			pieceType type;
			// Short lines, unknown types and pieces that isValidBuildingPiece rejects are logged
			// and skipped; the six numbers are not checked here, so a non-number throws in Number.
			if (p.Length < 8 || !Enum.TryParse(p[1], out type) || !GameState.buildingPieces.isValidBuildingPiece(type, p[0]))
			{
				Debug.LogWarning("Skipping course piece: " + line);
				continue;
			}

			Vector3 position = new Vector3(Number(p[2]), Number(p[3]), Number(p[4]));
			Quaternion rotation = Quaternion.Euler(Number(p[5]), Number(p[6]), Number(p[7]));
			GameObject piece = Instantiate(Resources.Load(GameState.prefabsPath + p[0]), position, rotation) as GameObject;
			piece.name = p[0];
			piece.SetActive(true);
			trackObjects.Add(piece);

			// Counts each placed piece against its building piece; ClearTrack resets these counts.
			GameState.buildingPieces.GetBuildingPiece(p[0], type).currentCount++;
		}
	}

	static float Number(string _text)
	{
		return float.Parse(_text, CultureInfo.InvariantCulture);
	}

	public void ClearTrack()
	{
		foreach (GameObject piece in trackObjects)
		{
			Destroy(piece);
		}
		trackObjects.Clear();
		GameState.buildingPieces.ClearCurrentCounts();
	}

	public int GetInGameTrackNumber(int _id)
	{
		return inGameTracks.FindIndex(t => t.id == _id);
	}

	public Track GetInGameTrackWithId(int _id)
	{
		return inGameTracks.Find(t => t.id == _id);
	}

	/// <summary>
	/// A course after the first is locked while the course before it has no star.
	/// </summary>
	public int GetLockedInGameTrackCount()
	{
		int count = 0;
		// Starts at 1 because the first course is never locked; each course is judged only by the
		// one before it having none of its three goals.
		for (int i = 1; i < inGameTracks.Count; i++)
		{
			bool[] goals = inGameTracks[i - 1].goalUnlocked;
			if (!goals[0] && !goals[1] && !goals[2])
				count++;
		}
		return count;
	}

	/// <summary>
	/// A course's code is its id in base 36; -1 for an empty or malformed code.
	/// </summary>
	public static int LevelCodeToLevelId(string _code)
	{
		// Example: "z1" gives 35 * 36 + 1 = 1261; input is lower-cased first, so "Z1" gives the
		// same. Six or more digits can exceed int and wrap, as arithmetic is unchecked by default.
		const string digits = "0123456789abcdefghijklmnopqrstuvwxyz";
		if (string.IsNullOrEmpty(_code))
			return -1;
		int id = 0;
		foreach (char c in _code.ToLowerInvariant())
		{
			int digit = digits.IndexOf(c);
			if (digit < 0)
				return -1;
			id = id * 36 + digit;
		}
		return id;
	}

	public void GetLevelRating(int _levelId, int _trackId, levelType _type, TextMeshProUGUI _upText, TextMeshProUGUI _downText, UnityEngine.UI.Image _upImage, GameObject _ratingObj, bool _show = false)
	{
		// The fetched votes are only shown; GetCurrentLevelRating also keeps them in
		// currentUpvotes and currentDownvotes.
		int up, down;
		Server.GetVotes(_levelId, out up, out down);
		ShowVotes(up, down, _upText, _downText, _upImage, _ratingObj, _show);
	}

	public void GetCurrentLevelRating(int _levelId, int _trackId, levelType _type, TextMeshProUGUI _upText, TextMeshProUGUI _downText, UnityEngine.UI.Image _upImage, GameObject _ratingObj, bool _show = false)
	{
		Server.GetVotes(_levelId, out currentUpvotes, out currentDownvotes);
		ShowVotes(currentUpvotes, currentDownvotes, _upText, _downText, _upImage, _ratingObj, _show);
	}

	/// <summary>
	/// The votes into the texts and the bar's fill, up / (up + down); show = show the rating.
	/// </summary>
	void ShowVotes(int _up, int _down, TextMeshProUGUI _upText, TextMeshProUGUI _downText, UnityEngine.UI.Image _upImage, GameObject _ratingObj, bool _show)
	{
		_upText.text = _up.ToString();
		_downText.text = _down.ToString();
		// With no votes the bar is empty rather than dividing by zero; 3 up and 1 down fills 0.75.
		_upImage.fillAmount = _up + _down > 0 ? (float)_up / (_up + _down) : 0f;
		// Show only turns the rating on; false leaves it as it was.
		if (_show)
		{
			_ratingObj.SetActive(true);
		}
	}

	public void UploadLevelRating(int _id, int _value)
	{
		Server.AddVote(_id, _value);
	}

	public void SaveGoals()
	{
		// Writes the same keys Awake reads back, then PlayerPrefs.Save flushes them.
		foreach (Track track in inGameTracks)
		{
			for (int g = 0; g < 3; g++)
			{
				PlayerPrefs.SetInt("goal_" + track.id + "_" + g, track.goalUnlocked[g] ? 1 : 0);
			}
			PlayerPrefs.SetInt("rating_" + track.id, track.rating);
		}
		PlayerPrefs.SetString("testedLevelIds", string.Join(",", testedLevelIds));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Copies the shared courses not downloaded yet. At the end of the map's path the path chest
	/// can be opened again.
	/// </summary>
	public void DownloadNewPack(TextMeshProUGUI _infoText, bool _endOfPath)
	{
		int count = 0;
		foreach (KeyValuePair<int, string> course in Server.Courses("shared"))
		{
			string path = GetTrackPath(course.Key, levelType.Downloaded);
			// Only ids without a downloaded file are written, so existing downloads are kept and
			// count tells how many are new.
			if (!File.Exists(path))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, course.Value);
				count++;
			}
		}
		_infoText.text = count + " new courses downloaded";

		if (_endOfPath)
		{
			// Clearing the flag that OpenChest sets for the path chest lets it open again.
			GameState.pathChestOpened = false;
		}
	}

	/// <summary>
	/// The next course awaiting votes that this player has not rated; done(true) when there is none.
	/// </summary>
	public void DownloadTestPack(TextMeshProUGUI _infoText, Action<bool> _done)
	{
		// Reset first so an old test course is not kept when every course has been tested; the
		// first untested id wins.
		currentGoodBadTrack = null;
		foreach (KeyValuePair<int, string> course in Server.Courses("test"))
		{
			if (!testedLevelIds.Contains(course.Key))
			{
				currentGoodBadTrack = ParseTrack(course.Value);
				currentGoodBadTrack.id = course.Key;
				break;
			}
		}
		if (_infoText != null)
		{
			_infoText.text = currentGoodBadTrack != null ? currentGoodBadTrack.name : string.Empty;
		}
		// The callback runs before this returns, with true when no course is waiting, which UIMap
		// uses to hide its rate button.
		_done(currentGoodBadTrack == null);
	}

	public int GetPickedUpCoinsCount()
	{
		int count = 0;
		foreach (GameObject piece in trackObjects)
		{
			// Only pieces with a Coin component count, and only once picked up.
			Coin coin = piece.GetComponent<Coin>();
			if (coin != null && coin.pickedUp)
				count++;
		}
		return count;
	}
}
