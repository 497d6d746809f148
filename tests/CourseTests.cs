/*
 * Plays the built-in and test courses through scripted commands. PlayCourse starts one from the
 * map, and Finish forces an end of hole with a given shot count, time and reason. The end screen's
 * score word, stroke and time texts, star materials, rating prompt and vote files are checked. So
 * are the locked-course count, base-36 level codes, carrot pickups, ice and box resets, the hole
 * trigger and a leaderboard row. Played sounds are read from AudioOutput.Played, and Restart
 * checks what survives a reload from the save.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CourseTests : SceneTest
{
	UIGameOver gameOver => Screen<UIGameOver>();

	void PlayCourse(int index)
	{
		Run("call GameUI.ChangeState Map", "wait 0.5", "call UIMap.PathButton " + index, "call UILevelInfo.Play", "frames 1");
	}

	void Finish(int shots, float time, string reason = "Completed")
	{
		// Shots and time are set on GameState before GameOver so the end screen reads them, and
		// the four-second wait comes before any check of that screen.
		Run("set GameState.shotsCount " + shots, "set GameState.totalTime " + time, "call GameState.GameOver " + reason, "wait 4");
	}

	[Fact]
	public void MapPathButtonShowsTheCourseAndPlayStartsIt()
	{
		Run("call GameUI.ChangeState Map", "wait 0.5", "call UIMap.PathButton 2");
		var info = Screen<UILevelInfo>();
		Assert.Equal("Frozen Pond", info.levelNameText.text);
		Assert.Equal("Par 4 Course", info.parText.text);
		// In these checks starMaterial0 marks a star not earned and starMaterial1 one earned.
		Assert.Equal("starMaterial0", info.stars[0].GetComponent<MeshRenderer>().material.name);
		Run("call UILevelInfo.Cancel");
		Assert.False(ui.UILevelInfo.activeSelf);

		Run("call UIMap.PathButton 2", "call UILevelInfo.Play");
		Assert.Equal(gameState.Game, GameState.currentGameState);
		Assert.Equal(2, GameState.currentPathButton);
		Assert.Equal(6, TrackManager.Instance.trackObjects.Count);
		Assert.Equal(Vector3.up * 0.5f, state.ball.transform.position);
	}

	[Fact]
	public void EndOfHoleShowsTheResultRatingAndLeavesForTheMap()
	{
		PlayCourse(0);
		Finish(3, 12f);
		// 3 strokes on par 2 is one over, BOGEY. 12 s shows as 3 s under the course's 15 s in
		// green, while 20 s later shows +5.0s in red, and only the middle star goes unearned.
		Assert.Equal("BOGEY", gameOver.finishedTextWin.text);
		Assert.Equal("3/2", gameOver.strokesText.text);
		Assert.Equal("12.0s<size=60%><color=#6f6> (<b>-3.0s</b>)", gameOver.timeText.text);
		Assert.Equal(new[] { "starMaterial1", "starMaterial0", "starMaterial1" }, gameOver.stars.Select(s => s.GetComponent<MeshRenderer>().material.name));

		Run("call UIGameOver.MapButton");
		Assert.Equal("How did you like the course?", gameOver.ratingText.text);
		Run("call UIGameOver.Rate 1", "wait 0.6");
		Assert.Equal(1f, gameOver.upvotesImage.fillAmount);
		// The vote file holds up votes then down votes: Rate 1 writes 1 0 here, and Rate -2 writes
		// 0 2 for course 55.
		Assert.Equal("1 0", File.ReadAllText(Path.Combine(save, "server", "votes", "1000001.txt")));
		Run("wait 1");
		Assert.Equal(gameState.Map, GameState.currentGameState);

		// A rated course skips the prompt.
		PlayCourse(0);
		Finish(2, 20f);
		Assert.Equal("20.0s<size=60%><color=#f57> (<b>+5.0s</b>)", gameOver.timeText.text);
		Run("call UIGameOver.MapButton", "wait 0.5");
		Assert.Equal(gameState.Map, GameState.currentGameState);
	}

	[Fact]
	public void ACourseAwaitingVotesIsPlayedRatedAndEarnsAGem()
	{
		// A course written under server/test is offered on the map for rating, and playing it
		// through that button sets goodBadTrack.
		Write("server/test/55.txt", "name=Test Hill\ncode=\nmode=Default\npar=3\ntime=9\nStart Obstacle 0 0 0 0 0 0\nTile01 Track 0 0 1 0 0 0\n");
		Run("call GameUI.ChangeState Map", "wait 0.5");
		Assert.True(Screen<UIMap>().rateCourseButton.activeSelf);
		Run("call UIMap.RateCourseButton", "wait 0.5");
		Assert.True(TrackManager.Instance.goodBadTrack);
		Finish(2, 5f);
		Assert.Equal("2/3", gameOver.strokesText.text);
		Assert.False(gameOver.infoHolder.activeSelf);
		Run("call UIGameOver.MapButton", "call UIGameOver.Rate -2", "wait 2");
		Assert.Equal("2", gameOver.downvotesText.text);
		Assert.Equal("0 2", File.ReadAllText(Path.Combine(save, "server", "votes", "55.txt")));
		Assert.Equal(gameState.Map, GameState.currentGameState);
		Assert.Equal(1, GameState.gemsCount);
		Assert.False(Screen<UIMap>().rateCourseButton.activeSelf);
		Restart();
		Assert.Contains(55, TrackManager.Instance.testedLevelIds);
	}

	[Fact]
	public void EndOfHoleButtonsAndFailureMessages()
	{
		PlayCourse(0);
		Finish(5, 1f, "OutOfBounds");
		Assert.Equal("Oops! Stay on the course!", gameOver.finishedTextFail.text);
		Assert.False(gameOver.finishedTextWin.gameObject.activeSelf || gameOver.infoHolder.activeSelf);
		Run("call UIGameOver.ShareButton");
		Assert.True(File.Exists(Path.Combine(save, "share_round.png")));
		Run("call UIGameOver.GoLiveButton");
		Assert.Equal(gameState.Publish, GameState.currentGameState);
		Run("call GameUI.ChangeState GameOver", "call GameState.GameOver Died");
		Assert.Equal("Ouch! That must have hurt!", gameOver.finishedTextFail.text);
		Run("wait 4", "call UIGameOver.EditButton");
		Assert.Equal(gameState.Editor, GameState.currentGameState);
	}

	[Fact]
	public void ScoreWordsAtTheirEdges()
	{
		// Shots are set directly and only SetGameOverReason is called, so the word is checked
		// without the end-screen wait. On par 4, 2 shots is EAGLE, 3 BIRDIE and 6 DOUBLE BOGEY.
		PlayCourse(2);
		// Par 4: a hole in one beats the EAGLE its score would give; past -3 and +2 it is GREAT!.
		foreach (var (shots, word) in new[] { (0, "GREAT!"), (1, "HOLE IN ONE"), (2, "EAGLE"), (3, "BIRDIE"), (6, "DOUBLE BOGEY"), (7, "GREAT!") })
		{
			state.shotsCount = shots;
			gameOver.SetGameOverReason(gameOverReason.Completed);
			Assert.Equal(word, gameOver.finishedTextWin.text);
		}
	}

	[Fact]
	public void StarsAreNewlyEarnedOnlyOnceAndKeptAfterARestart()
	{
		PlayCourse(0);
		Finish(2, 10f);
		// The win-star sound plays the first time the three stars are won; finishing the same way
		// again plays none.
		Assert.Contains("uiWinStar Obs High count=3", AudioOutput.Played);
		AudioOutput.Played.Clear();
		Run("call GameUI.ChangeState Game");
		Finish(2, 10f);
		Assert.DoesNotContain(AudioOutput.Played, p => p.StartsWith("uiWinStar"));

		Restart();
		Assert.All(TrackManager.Instance.inGameTracks[0].goalUnlocked, Assert.True);
		// With all three of course 0's stars kept, the locked count falls from 2 to 1.
		Assert.Equal(1, TrackManager.Instance.GetLockedInGameTrackCount());
	}

	[Fact]
	public void LockedCourseCountFollowsThePreviousCoursesStars()
	{
		Assert.Equal(2, TrackManager.Instance.GetLockedInGameTrackCount());
		TrackManager.Instance.inGameTracks[1].goalUnlocked[2] = true;
		// A fresh save has 2 locked courses; the third star of course 1 alone brings that to 1.
		Assert.Equal(1, TrackManager.Instance.GetLockedInGameTrackCount());
	}

	[Fact]
	public void LevelCodesAreBase36Ids()
	{
		Assert.Equal(0, TrackManager.LevelCodeToLevelId("0"));
		// Codes are read as case-insensitive base 36, so ZZZ is 35*1296 + 35*36 + 35 = 46655; a
		// character outside 0-9 and A-Z, or an empty code, gives -1.
		Assert.Equal(46655, TrackManager.LevelCodeToLevelId("ZZZ"));
		Assert.Equal(46655, TrackManager.LevelCodeToLevelId("zzz"));
		Assert.Equal(-1, TrackManager.LevelCodeToLevelId("a-b"));
		Assert.Equal(-1, TrackManager.LevelCodeToLevelId(""));
	}

	[Fact]
	public void CarrotsArePickedUpCountedAndRestoredByARestart()
	{
		PlayCourse(1);
		Assert.Equal(2, GameState.buildingPieces.GetBuildingPiece("Coin", pieceType.Obstacle).currentCount);
		// Entering the same carrot twice counts once. Coin[1] is the second carrot, and with both
		// taken the third star is earned.
		Run("trigger enter Coin", "trigger enter Coin");
		Assert.Equal(1, TrackManager.Instance.GetPickedUpCoinsCount());
		Assert.Contains("obsPickupCoin Obs High count=1", AudioOutput.Played);
		Run("trigger enter Coin[1]");
		Finish(3, 50f);
		Assert.Equal("2/2", gameOver.carrotsText.text);
		Assert.Equal("starMaterial1", gameOver.stars[2].GetComponent<MeshRenderer>().material.name);

		Run("call GameUI.ChangeState Game");
		// Re-entering the game puts every carrot back, and clearing the track removes them from
		// the scene and the piece count.
		Assert.Equal(0, TrackManager.Instance.GetPickedUpCoinsCount());
		Assert.True(Find<Coin>().GetComponent<SphereCollider>().enabled);
		TrackManager.Instance.ClearTrack();
		Assert.Equal(0, GameState.buildingPieces.GetBuildingPiece("Coin", pieceType.Obstacle).currentCount);
		Assert.Empty(Engine.SceneComponents(typeof(Coin)));
	}

	[Fact]
	public void IceBreaksAndBoxMovesUntilTheCourseRestarts()
	{
		PlayCourse(2);
		Run("collide Ice");
		Ice ice = Find<Ice>();
		Assert.True(ice.broken);
		Assert.False(ice.iceCollider.GetComponent<BoxCollider>().enabled);
		CardboardBox box = Find<CardboardBox>();
		// The box's start is read one frame after the ice breaks, then it is moved and pushed.
		// Pausing, ending and resuming the game restores both the ice and the box.
		Run("frames 1");
		Vector3 start = box.transform.position;
		box.transform.position += Vector3.one;
		box.GetComponent<Rigidbody>().velocity = Vector3.one;
		Run("call GameUI.ChangeState Paused", "call GameUI.ChangeState GameOver", "call GameUI.ChangeState Game");
		Assert.False(ice.broken);
		Assert.True(ice.iceBlocks.All(b => b.GetComponent<MeshRenderer>().enabled));
		Assert.Equal(start, box.transform.position);
		Assert.Equal(Vector3.zero, box.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void HoleSlowsOrDropsTheBallAndCallsItCloseAfterATenthOfASecond()
	{
		PlayCourse(0);
		Rigidbody body = state.ball.GetComponent<Rigidbody>();
		body.velocity = new Vector3(2, 0, 0);
		Run("trigger enter HoleCollider");
		// 2 m/s along x becomes (1, -1, 0): the speed along x is halved and the ball is given 1
		// m/s downward.
		Assert.Equal(new Vector3(1, -1, 0), body.velocity);
		Assert.True(state.ball.GetComponent<Ball>().ignoreForces && state.ball.GetComponent<Ball>().closeToHole);
		Run("frames 6");
		Assert.DoesNotContain("voxCloseToHole Vox Top", AudioOutput.Played);
		Run("frames 1");
		// The close-to-hole voice plays on the seventh frame after entering, not the sixth.
		Assert.Contains("voxCloseToHole Vox Top", AudioOutput.Played);
		Run("trigger exit HoleCollider");
		Assert.False(state.ball.GetComponent<Ball>().closeToHole);

		// 20 m/s is past the 13.5 m/s limit: the ball is halved, not dropped.
		body.velocity = new Vector3(20, 0, 0);
		Run("trigger enter HoleCollider");
		Assert.Equal(new Vector3(10, 0, 0), body.velocity);
	}

	[Fact]
	public void LeaderboardRowIsFilledAndItsIconHiddenForNoReward()
	{
		LeaderboardLine line = Engine.SceneComponents(typeof(LeaderboardLine)).Cast<LeaderboardLine>().Single();
		line.SetInfo("1", "Ann", "3", "12.5s", true, 2);
		Assert.Equal(new[] { "1", "Ann", "3", "12.5s" }, new[] { line.positionText.text, line.nameText.text, line.shotsText.text, line.timeText.text });
		// A reward of 2 shows chest icon 2, and a reward of -1 hides the icon.
		Assert.Same(line.chestIcons[2], line.icon.sprite);
		Assert.True(line.currentPlayerImage.enabled && line.icon.enabled);
		line.SetInfo("2", "Bob", "4", "13s", false, -1);
		Assert.False(line.icon.enabled || line.currentPlayerImage.enabled);
	}
}
