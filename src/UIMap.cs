using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map: a path of in-game courses with the player's ball on it, the chests, and a button to
/// rate a course that other players made.
/// </summary>
public class UIMap : MonoBehaviour
{
	public GameObject map;
	public GameObject rateCourseButton;

	// 1 when a rated test course has earned the player a gem, shown on the next Init.
	public int showGemAnim;

	public void Init()
	{
		map.SetActive(true);
		InitPlayerOnMap();
		CheckGoodOrBadLevel();

		if (showGemAnim == 1)
		{
			GameState.gemsCount += 1;
			GameState.Instance.SaveBase();
		}
		GameState.Instance.gameUI.UIInfo.GetComponent<UIInfo>().Refresh();
		showGemAnim = 0;
	}

	public void InitPlayerOnMap()
	{
		GameState.Instance.ResetCharacter(true);
		GameState.Instance.ball.SetActive(true);
		GameState.Instance.ball.transform.position = new Vector3(0, 0, GameState.currentPathButton * GameState.Instance.mapTrackPadding);
	}

	public void CheckGoodOrBadLevel()
	{
		TrackManager.Instance.DownloadTestPack(null, delegate (bool _none) {
			rateCourseButton.SetActive(!_none);
		});
	}

	public void PathButton(int _index)
	{
		List<TrackManager.Track> tracks = TrackManager.Instance.inGameTracks;
		if (_index >= 0 && _index < tracks.Count)
		{
			GameState.Instance.gameUI.UILevelInfo.GetComponent<UILevelInfo>().Show(tracks[_index].id, levelType.InGame);
		}
	}

	public void RateCourseButton()
	{
		TrackManager.Instance.TrackSelected(TrackManager.Instance.currentGoodBadTrack.id, true, false, levelType.Downloaded, true, false);
	}

	/// <summary>
	/// 0: the basic chest on its timer, 1: the common chest on its timer, 2: a basic chest opened
	/// by an advert.
	/// </summary>
	public void ChestButton(int _mode)
	{
		UIChestInfo chestInfo = GameState.Instance.gameUI.UIChestInfo.GetComponent<UIChestInfo>();
		if (_mode == 0)
			chestInfo.Show(0, 0, GameState.Instance.timeOfMainChest);
		else if (_mode == 1)
			chestInfo.Show(1, 1, GameState.Instance.timeOfStarsChest);
		else
			chestInfo.Show(0, 2, UnbiasedTime.Instance.Now());
	}

	/// <summary>
	/// Gives a chest's rewards as UIChestInfo lists them: cards raise the limits of decoration
	/// pieces, then gems, common tokens and epic tokens. A timed chest starts its four hours again.
	/// </summary>
	public void OpenChest(int _type, int _mode)
	{
		int[] cards = { 3, 5, 7 };
		int[] gemsMin = { 1, 1, 3 };
		int[] gemsMax = { 2, 3, 5 };
		int[] tokens = { 2, 5, 10 };
		int[] epicTokens = { 0, 1, 3 };

		List<BuildingPieces.BuildingPiece> decorations = GameState.buildingPieces.pieces.FindAll(p => p.type == pieceType.Decoration && p.maxCount < 1000);
		for (int i = 0; i < cards[_type]; i++)
		{
			decorations[UnityEngine.Random.Range(0, decorations.Count)].maxCount++;
		}
		GameState.buildingPieces.SaveBuildingPieces();

		GameState.gemsCount += UnityEngine.Random.Range(gemsMin[_type], gemsMax[_type] + 1);
		GameState.commonTokenCount += tokens[_type];
		GameState.epicTokenCount += epicTokens[_type];

		DateTime next = UnbiasedTime.Instance.Now().AddHours(4);
		if (_mode == 0)
		{
			GameState.Instance.timeOfMainChest = next;
			GameState.Instance.WriteTimestamp("unbiasedmain", next);
		}
		else if (_mode == 1)
		{
			GameState.Instance.timeOfStarsChest = next;
			GameState.Instance.WriteTimestamp("unbiasedstar", next);
			GameState.pathChestOpened = true;
		}

		GameState.Instance.SaveBase();
		GameState.Instance.gameUI.ChangeState(gameState.OpenChest);
	}
}
