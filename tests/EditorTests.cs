/*
 * Drives the editor's course list through typed commands on a save folder seeded with two editor
 * courses, one downloaded course, a vote file and one thumbnail. It then checks what each slot
 * shows and what tapping, deleting, creating, editing and test-playing a course do to the game
 * state and the files. Slots are picked by their order among active slots, so the list order is
 * part of what these tests pin down.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests : SceneTest
{
	public EditorTests()
	{
		// Course 1 has a name and PickAll mode with two pieces; course 2 has no name but a share
		// code, which its slot shows in capitals as AB1.
		Write("editor_track_000001.txt", "name=My Hill\ncode=\nmode=PickAll\npar=3\ntime=20\nStart Obstacle 0 0 0 0 0 0\nCoin Obstacle 0 0 1 0 0 0\n");
		Write("editor_track_000002.txt", "name=\ncode=ab1\nmode=Default\npar=2\ntime=20\nStart Obstacle 0 0 0 0 0 0\n");
		Write("downloaded/777.txt", "name=Far Away\ncode=\nmode=Default\npar=2\ntime=20\nStart Obstacle 0 0 0 0 0 0\n");
		Write("server/votes/13357.txt", "6 2");
		// Only course 1 gets a thumbnail, 64 pixels wide, so the other slots fall back to the
		// empty-thumbnail texture.
		File.WriteAllBytes(Path.Combine(save, "editor_track_000001.jpg"), new Texture2D(64, 32).EncodeToPNG());
		Run("call GameUI.ChangeState EditorMenu");
	}

	/// <summary>
	/// Counts only active slots, so index 0 is the first visible slot, not the first component in
	/// the scene.
	/// </summary>
	TrackSlotScript Slot(int index) => Find<TrackSlotScript>(index);

	[Fact]
	public void SlotsShowEachSavedCourse()
	{
		// Three saved courses plus one empty slot for adding a new course.
		Assert.Equal(4, Engine.SceneComponents(typeof(TrackSlotScript)).Count());
		Assert.Equal(new[] { "My Hill", "AB1", "Far Away", "" }, Enumerable.Range(0, 4).Select(i => Slot(i).levelNameText.text));
		Assert.Equal(new[] { "My Level", "Live", "Downloaded", "" }, Enumerable.Range(0, 4).Select(i => Slot(i).levelTypeText.text));
		Assert.Equal(Slot(1).liveLevelColor, Slot(1).levelTypeImage.color);
		Assert.Same(Slot(0).levelModeImages[1], Slot(0).levelModeImage.sprite);
		Assert.Equal(new[] { "6", "2" }, new[] { Slot(1).upvotesText.text, Slot(1).downvotesText.text });
		// The fill is upvotes over all votes: 6 / (6 + 2) = 0.75.
		Assert.Equal(0.75f, Slot(1).upvotesImage.fillAmount);
		Assert.True(Slot(1).courseRating.activeSelf && Slot(1).shareCodeButton.activeSelf && !Slot(0).shareCodeButton.activeSelf);
		Assert.Equal(64, Slot(0).image.texture.width);
		Assert.Equal("level-thumb-empty", Slot(2).image.texture.name);
		Assert.True(Slot(3).iconAdd.activeSelf && !Slot(3).deleteButton.activeSelf);

		// After course 2 is shared, the Shared filter leaves only that course and the empty slot.
		Run("call TrackSlotScript[1].ShareCode");
		Run("call UIEditorMenu.SelectFilterShared");
		Assert.Equal(new[] { "AB1", "" }, Engine.SceneComponents(typeof(TrackSlotScript)).Cast<TrackSlotScript>().Select(s => s.levelNameText.text));
	}

	[Fact]
	public void ATapOpensACourseButADragDoesNot()
	{
		// A 20-pixel move between press and click counts as a drag, so the menu stays open; the
		// next press moves only 2 pixels and opens the downloaded course.
		Run("call TrackSlotScript[2].PointerDown", "mouse hold 100 100", "mouse hold 100 120", "call TrackSlotScript[2].PointerClick");
		Assert.Equal(gameState.EditorMenu, GameState.currentGameState);
		Run("call TrackSlotScript[2].PointerDown", "mouse hold 100 122", "call TrackSlotScript[2].PointerClick");
		Assert.Equal(gameState.Game, GameState.currentGameState);
		Assert.Equal(levelType.Downloaded, TrackManager.currentTrackType);
		Assert.Equal(777, TrackManager.currentTrackId);
	}

	[Fact]
	public void DeleteRemovesTheCourseOnlyAfterYes()
	{
		Run("call TrackSlotScript[0].Delete");
		Assert.Equal("Delete \"My Hill\"?", Screen<UIDialogue>().message.text);
		// Dismissing with OK keeps the file; only Yes deletes, and it removes the thumbnail too,
		// so the remaining courses shift up a slot.
		Run("call UIDialogue.okClick");
		Assert.True(File.Exists(Path.Combine(save, "editor_track_000001.txt")));
		Run("call TrackSlotScript[0].Delete", "call UIDialogue.yesClick");
		Assert.False(File.Exists(Path.Combine(save, "editor_track_000001.txt")) || File.Exists(Path.Combine(save, "editor_track_000001.jpg")));
		Assert.Equal("AB1", Slot(0).levelNameText.text);
	}

	[Fact]
	public void EmptySlotMakesANewCourseOfTheChosenType()
	{
		Run("call TrackSlotScript[3].PointerDown", "call TrackSlotScript[3].PointerClick");
		// The empty slot first asks for a level type; with ids 1 and 2 taken, the new course gets
		// id 3.
		Assert.True(ui.UILevelType.activeSelf);
		Run("call UILevelType.PickAllSelected");
		Assert.Equal(gameState.Editor, GameState.currentGameState);
		Assert.Equal(3, TrackManager.currentTrackId);
		Assert.Equal(LevelMode.PickAll, TrackManager.Instance.currentTrackData.levelMode);
		// Leaving through the pause screen to the menu saves the course file and its thumbnail;
		// index 2 of the file's lines is the mode line.
		Run("call GameUI.ChangeState EditorPause", "call GameUI.ChangeState EditorMenu");
		Assert.True(File.Exists(Path.Combine(save, "editor_track_000003.jpg")));
		Assert.Equal("Course 3", Slot(1).levelNameText.text);
		Assert.Equal("mode=PickAll", File.ReadAllLines(Path.Combine(save, "editor_track_000003.txt"))[2]);
	}

	[Fact]
	public void ToolbarCountsThePiecesOnTheCourse()
	{
		Run("call TrackSlotScript[0].Edit", "set UIEditor.currentTab Obstacle", "call UIEditor.ArrangeTabs");
		BuildingPieces pieces = GameState.buildingPieces;
		// The counts show what is still allowed. With one Coin placed it reads x2, and x3 once the
		// current counts are cleared. The single placed Start reads x0 and stays greyed out until
		// the counts are cleared.
		Assert.Equal("x2", pieces.GetBuildingPiece("Coin", pieceType.Obstacle).button.countText.text);
		Assert.Equal("x0", pieces.GetBuildingPiece("Start", pieceType.Obstacle).button.countText.text);
		Assert.True(pieces.GetBuildingPiece("Start", pieceType.Obstacle).button.disabledOverlayImage.enabled);
		Assert.False(pieces.GetBuildingPiece("Ice", pieceType.Obstacle).button.countText.enabled);

		pieces.ClearCurrentCounts();
		pieces.RefreshCurrentCounts();
		Assert.Equal("x3", pieces.GetBuildingPiece("Coin", pieceType.Obstacle).button.countText.text);
		Assert.False(pieces.GetBuildingPiece("Start", pieceType.Obstacle).button.disabledOverlayImage.enabled);

		// Pause can lead back to the editor or on to the menu, and neither path loses the course
		// file.
		Run("call GameUI.ChangeState EditorPause", "call GameUI.ChangeState Editor");
		Assert.Equal(gameState.Editor, GameState.currentGameState);
		Run("call GameUI.ChangeState EditorPause", "call GameUI.ChangeState EditorMenu");
		Assert.Equal(gameState.EditorMenu, GameState.currentGameState);
		Assert.True(File.Exists(Path.Combine(save, "editor_track_000001.txt")));
	}

	[Fact]
	public void ThumbnailPathDependsOnTheCourseType()
	{
		TrackSlotScript slot = Slot(2);
		// A downloaded course's thumbnail is read from the downloaded folder by its id; once the
		// slot is marked InGame that file is not used, so the empty texture shows.
		File.WriteAllBytes(Path.Combine(save, "downloaded", "777.jpg"), new Texture2D(16, 8).EncodeToPNG());
		slot.RefreshScreenshot();
		Assert.Equal(16, slot.image.texture.width);
		slot.levelType = levelType.InGame;
		slot.RefreshScreenshot();
		Assert.Equal("level-thumb-empty", slot.image.texture.name);
	}

	[Fact]
	public void TestingACourseFromTheEditorPlaysItAndReturnsToItUnchanged()
	{
		// Test play loads the pieces in order and places the ball half a unit above the Start
		// piece at the origin. Returning through Paused keeps both pieces, and leaving the editor
		// writes back the exact text read at the start.
		string course = File.ReadAllText(Path.Combine(save, "editor_track_000001.txt"));
		Run("call TrackSlotScript[0].Edit", "wait 0.5", "call UIEditor.TestTrack", "wait 0.5");
		Assert.Equal(gameState.Game, GameState.currentGameState);
		Assert.Equal(new[] { "Start", "Coin" }, TrackManager.Instance.trackObjects.Select(o => o.name));
		Assert.Equal(new Vector3(0, 0.5f, 0), GameState.Instance.ball.transform.position);

		Run("call GameUI.ChangeState Paused", "call GameUI.ChangeState Editor", "wait 0.5");
		Assert.Equal(gameState.Editor, GameState.currentGameState);
		Assert.Equal(2, TrackManager.Instance.trackObjects.Count);
		Run("call GameUI.ChangeState EditorPause", "call GameUI.ChangeState EditorMenu");
		Assert.Equal(course, File.ReadAllText(Path.Combine(save, "editor_track_000001.txt")));
	}
}
