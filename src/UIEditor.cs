using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The course editor: the course on show and the toolbar of building pieces for the current tab.
/// </summary>
public class UIEditor : MonoBehaviour
{
	public pieceTab currentTab = pieceTab.TrackStraight;
	public Transform toolbarHolder;

	private List<GameObject> buttons = new List<GameObject>();

	public void InitEditorTrack()
	{
		TrackManager.Instance.ClearTrack();
		TrackManager.Instance.BuildTrack();
		ArrangeTabs();
	}

	public void ArrangeTabs()
	{
		foreach (GameObject button in buttons)
		{
			Destroy(button);
		}
		buttons.Clear();
		GameState.buildingPieces.ClearButtons();

		int count = GameState.buildingPieces.GetEnabledBuildingPiecesCount(currentTab);
		for (int i = 0; i < count; i++)
		{
			BuildingPieces.BuildingPiece piece = GameState.buildingPieces.GetEnabledBuildingPiece(currentTab, i);
			GameObject button = Instantiate(Resources.Load(GameState.prefabsPath + "TrackPieceButton")) as GameObject;
			button.name = piece.name;
			button.SetActive(true);
			button.transform.SetParent(toolbarHolder, false);
			button.transform.localPosition = new Vector3(i * 120f, 0, 0);
			piece.button = button.GetComponent<TrackPieceButton>();
			buttons.Add(button);
		}
		GameState.buildingPieces.RefreshCurrentCounts();
	}

	public void TestTrack()
	{
		GameState.Instance.editorTesting = true;
		GameState.Instance.gameUI.ChangeState(gameState.Game);
	}

	/// <summary>
	/// Saving writes the course and its thumbnail beside it. The thumbnail is blank: there is no
	/// renderer. It is stored as PNG data, which Texture2D.LoadImage reads whatever the file's
	/// ending.
	/// </summary>
	public void Quit(bool _save)
	{
		if (_save)
		{
			TrackManager.Instance.SaveTrack(TrackManager.Instance.currentTrackData, TrackManager.currentTrackType);
			string thumbnail = Path.ChangeExtension(TrackManager.GetTrackPath(TrackManager.currentTrackId, TrackManager.currentTrackType), ".jpg");
			File.WriteAllBytes(thumbnail, new Texture2D(256, 256).EncodeToPNG());
		}
		TrackManager.Instance.ClearTrack();
	}
}
