using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TMPro;

/// <summary>
/// The course editor's menu: a slot for each of the player's courses and one empty slot to make a
/// new course.
/// </summary>
public class UIEditorMenu : MonoBehaviour
{
	public Sprite[] slotSprites;
	public TextMeshProUGUI downloadInfoText;
	public Transform slotsHolder;

	// -1 shows every course; otherwise only courses of that levelType.
	private int filter = -1;
	private List<TrackSlotScript> slots = new List<TrackSlotScript>();

	void OnEnable()
	{
		filter = -1;
		RefreshSlots();
	}

	public void SelectFilterShared()
	{
		filter = (int)levelType.Shared;
		RefreshSlots();
	}

	void RefreshSlots()
	{
		foreach (TrackSlotScript slot in slots)
		{
			Destroy(slot.gameObject);
		}
		slots.Clear();

		foreach (levelType type in new[] { levelType.WIP, levelType.Shared, levelType.Downloaded })
		{
			if (filter >= 0 && filter != (int)type)
				continue;
			foreach (TrackManager.Track track in TrackManager.Instance.GetCustomTracks(type))
			{
				AddSlot(track.id, type, track.name, track.code, (int)track.levelMode);
			}
		}
		AddSlot(-1, levelType.WIP, string.Empty, string.Empty, 0);

		OrientationChanged();
	}

	void AddSlot(int _trackId, levelType _type, string _name, string _code, int _levelMode)
	{
		GameObject slotObject = Instantiate(Resources.Load(GameState.prefabsPath + "TrackSlot")) as GameObject;
		slotObject.SetActive(true);
		slotObject.transform.SetParent(slotsHolder, false);

		TrackSlotScript slot = slotObject.GetComponent<TrackSlotScript>();
		slot.slotId = slots.Count;
		slot.trackId = _trackId;
		slot.levelType = _type;
		slot.levelName = _name;
		slot.code = _code;
		slot.levelMode = _levelMode;
		slots.Add(slot);
		slot.Init();
	}

	/// <summary>
	/// Two columns of slots in portrait, four in landscape.
	/// </summary>
	public void OrientationChanged()
	{
		int columns = GameState.landscape ? 4 : 2;
		for (int i = 0; i < slots.Count; i++)
		{
			slots[i].transform.localPosition = new Vector3((i % columns) * 300f, -(i / columns) * 300f, 0);
		}
	}

	/// <summary>
	/// Mode 1 edits the course (a negative id makes a new one of the given level mode); mode 0
	/// plays it.
	/// </summary>
	public void TrackSlotSelected(int _trackId, levelType _type, int _mode, int _levelMode)
	{
		if (_mode == 1)
		{
			if (_trackId < 0)
			{
				TrackManager.Track track = new TrackManager.Track();
				track.id = 1;
				foreach (levelType type in new[] { levelType.WIP, levelType.Shared })
				{
					foreach (TrackManager.Track saved in TrackManager.Instance.GetCustomTracks(type))
					{
						if (saved.id >= track.id)
							track.id = saved.id + 1;
					}
				}
				track.name = "Course " + track.id;
				track.levelMode = (LevelMode)_levelMode;
				TrackManager.Instance.SaveTrack(track, levelType.WIP);
				_trackId = track.id;
			}
			TrackManager.Instance.TrackSelected(_trackId, true, true, _type, false, false);
		}
		else
		{
			TrackManager.Instance.TrackSelected(_trackId, true, false, _type, false, false);
		}
	}

	public void DeleteTrackSlot(int _slotId, levelType _type)
	{
		TrackSlotScript slot = slots.Find(s => s.slotId == _slotId);
		if (slot == null)
			return;

		string path = TrackManager.GetTrackPath(slot.trackId, _type);
		File.Delete(path);
		File.Delete(Path.ChangeExtension(path, ".jpg"));
		RefreshSlots();
	}
}
