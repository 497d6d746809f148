/*
 * Checks the start-up scene from the main menu outward: the building-piece catalogue and how its
 * decoration limits persist in PlayerPrefs, and the accepted and refused state transitions with
 * their screens, music, time scale and paused mix. It also checks the fade panel, dialogues, info
 * bar, screen-shape scaling, two UI animations, two object helpers and the easing functions. Each
 * test starts from the base class's fresh save folder in the MainMenu state and uses short waits
 * or frame steps so tweens and coroutines finish before the asserts.
 */
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void BuildingPieceCatalogueRanksPiecesAndKeepsDecorationLimits()
	{
		BuildingPieces pieces = GameState.buildingPieces;
		// Rank 2 of the straight-track tab is Tile04, and a rank of 999 still returns a piece,
		// Tile03.
		Assert.Equal("Tile04", pieces.GetBuildingPiece(pieceTab.TrackStraight, 2).name);
		Assert.Equal("Tile03", pieces.GetBuildingPiece(pieceTab.TrackStraight, 999).name);
		// A lookup matches both name and type, so Coin asked for as a Track piece gives null.
		Assert.Null(pieces.GetBuildingPiece("Coin", pieceType.Track));
		Assert.Equal(1000, pieces.GetBuildingPiece("WoodenBox", pieceType.Obstacle).maxCount);
		// Limited decorations start at 0 and are hidden from the enabled lookups.
		Assert.Equal(0, pieces.GetBuildingPiece("dice", pieceType.Decoration).maxCount);
		Assert.Equal(8, pieces.GetEnabledBuildingPiecesCount(pieceTab.Decoration));

		// Raising a decoration's limit and saving writes a piece_mc_ key that a new catalogue
		// reads back; carpet, left unchanged, gets no key.
		pieces.GetBuildingPiece("dice", pieceType.Decoration).maxCount = 2;
		pieces.SaveBuildingPieces();
		Assert.Equal(2, PlayerPrefs.GetInt("piece_mc_dice"));
		Assert.Equal(2, new BuildingPieces().GetBuildingPiece("dice", pieceType.Decoration).maxCount);
		Assert.False(PlayerPrefs.HasKey("piece_mc_carpet"));
	}

	[Fact]
	public void GameStartsOnTheMainMenuAndMovesThroughEveryListedTransition()
	{
		Assert.Equal(gameState.MainMenu, GameState.currentGameState);
		Assert.True(ui.UIMainMenu.activeSelf && ui.UIInfo.activeSelf);

		// Each step is "requested:expected". Where they differ, as in ChangePlayerName:MainMenu,
		// the state settles back on the screen it came from, and repeated steps such as
		// GameOver:GameOver check that re-entering a state is accepted.
		string path = "Settings:Settings MainMenu:MainMenu ChangePlayerName:MainMenu Costumes:Costumes MainMenu:MainMenu Game:Game MainMenu:MainMenu "
			+ "EditorMenu:EditorMenu MainMenu:MainMenu Map:Map Shop:Shop Map:Map ChangePlayerName:Map Settings:Settings Map:Map "
			+ "Costumes:Costumes Shop:Shop Costumes:Costumes Map:Map OpenChest:OpenChest Map:Map Tournament:Tournament Map:Map Tournament:Tournament OpenChest:OpenChest Tournament:Tournament "
			+ "Game:Game Paused:Paused Tournament:Tournament Map:Map EditorMenu:EditorMenu Map:Map PreGame:PreGame Game:Game Paused:Paused "
			+ "Game:Game Paused:Paused Map:Map Game:Game Paused:Paused Editor:Editor EditorPause:EditorPause Editor:Editor EditorPause:EditorPause "
			+ "EditorMenu:EditorMenu Editor:Editor Game:Game Paused:Paused EditorMenu:EditorMenu Game:Game Paused:Paused GameOver:GameOver "
			+ "Game:Game GameOver:GameOver GameOver:GameOver Publish:Publish GameOver:GameOver Publish:Publish EditorMenu:EditorMenu Game:Game "
			+ "Editor:Editor EditorPause:EditorPause EditorMenu:EditorMenu Game:Game GameOver:GameOver Editor:Editor Game:Game GameOver:GameOver EditorMenu:EditorMenu "
			+ "Game:Game GameOver:GameOver Map:Map Game:Game GameOver:GameOver Tournament:Tournament Game:Game GameOver:GameOver MainMenu:MainMenu";
		foreach (string step in path.Split(' '))
		{
			string[] p = step.Split(':');
			// The half-second wait lets the fade finish, so the fade panel must be hidden again
			// after every step.
			Run("call GameUI.ChangeState " + p[0], "wait 0.5");
			Assert.True(p[1] == GameState.currentGameState.ToString(), step + " gave " + GameState.currentGameState);
			Assert.False(ui.UIFadePanel.activeSelf, step);
			Assert.True(ui.UISettings.activeSelf == (p[1] == "Settings") && ui.UIShop.activeSelf == (p[1] == "Shop"), step);
			// Each Shop visit adds a common token, so the next Costumes visit must show the
			// running count out of 10.
			if (p[1] == "Shop")
				GameState.commonTokenCount++;
			if (p[1] == "Costumes")
				Assert.Equal(GameState.commonTokenCount + "/10", Screen<UICostumes>().commonCountText.text);
		}
		// The path passes through Paused several times, and time must run at full speed once it
		// ends on the main menu.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TransitionsSetScreensMusicAndThePausedMix()
	{
		Run("call GameUI.ChangeState Map", "wait 0.5", "call GameUI.ChangeState Game");
		Assert.True(ui.UIGame.activeSelf && !ui.UIMap.activeSelf);
		// Music state 1 is set on entering Game, and 2 on entering the editor.
		Assert.Equal(1, SoundManager.Instance.musicState);
		Run("call GameUI.ChangeState Paused");
		// Pausing stops time and raises the mixer's paused parameter; leaving Paused for
		// Tournament resets both.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1f, state.mixController.getParameterValue("paused"));
		// The fade to black runs on unscaled time, so it finishes while the game is paused.
		Run("call GameUI.ChangeState Tournament", "wait 0.5");
		Assert.Equal(gameState.Tournament, GameState.currentGameState);
		Assert.Equal(0f, state.mixController.getParameterValue("paused"));
		Assert.Equal(1f, Time.timeScale);
		Run("call GameUI.ChangeState Game", "call GameUI.ChangeState Editor");
		Assert.Equal(2, SoundManager.Instance.musicState);
		Run("call GameUI.ChangeState EditorPause");
		// EditorPause opens over the editor, so both screens stay active while the paused mix is
		// on.
		Assert.True(ui.UIEditorPause.activeSelf && ui.UIEditor.activeSelf);
		Assert.Equal(1f, state.mixController.getParameterValue("paused"));
	}

	[Fact]
	public void TransitionNotListedForTheStateChangesNothing()
	{
		// From the main menu neither PreGame nor Paused is accepted, so the state and visible
		// screens stay as they were.
		Run("call GameUI.ChangeState PreGame", "call GameUI.ChangeState Paused", "wait 0.5");
		Assert.Equal(gameState.MainMenu, GameState.currentGameState);
		Assert.True(ui.UIMainMenu.activeSelf && !ui.UIPreGame.activeSelf && !ui.UIPause.activeSelf);
	}

	[Fact]
	public void FadeOutWithoutFadeInDoesNothingAndFadeInEndsOnBlack()
	{
		var panel = ui.UIFadePanel.GetComponent<UnityEngine.UI.Image>();
		// Fading out before any fade-in leaves the panel inactive.
		ui.StartCoroutine(ui.FadeOut());
		Assert.False(ui.UIFadePanel.activeSelf);
		ui.StartCoroutine(ui.FadeIn());
		Run("frames 2");
		// Two frames into a fade-in the panel is part-way transparent; after 0.2 s it is solid
		// black.
		Assert.True(panel.color.a > 0f && panel.color.a < 1f);
		Run("wait 0.2");
		Assert.Equal(Color.black, panel.color);
		// The global DOTween default stays off, so the fade's unscaled timing is not taken from
		// that setting.
		Assert.False(DOTween.defaultTimeScaleIndependent);
	}

	[Fact]
	public void DialoguesCloseAndOnlyYesRunsTheCallback()
	{
		int calls = 0;
		var dialogue = Screen<UIDialogue>();
		ui.ShowDialogue("Hello", "World");
		Assert.True(ui.UIDialogue.activeSelf && dialogue.buttonsSingle.activeSelf && !dialogue.buttonsYesNo.activeSelf);
		Assert.Equal("World", dialogue.message.text);
		Run("call UIDialogue.okClick");
		Assert.False(ui.UIDialogue.activeSelf);

		ui.ShowYesNoDialogue("Sure?", "Really?", () => calls++);
		Assert.True(dialogue.buttonsYesNo.activeSelf);
		// On a yes/no dialogue, OK closes it without calling the callback; only Yes calls it,
		// once, and closes the dialogue.
		Run("call UIDialogue.okClick");
		Assert.Equal(0, calls);
		ui.ShowYesNoDialogue("Sure?", "Really?", () => calls++);
		// The 0.4 s wait lets the dialogue's open animation reach full scale before Yes is
		// pressed.
		Run("wait 0.4");
		Assert.Equal(Vector3.one, dialogue.dialogue.transform.localScale);
		Run("call UIDialogue.yesClick");
		Assert.Equal(1, calls);
		Assert.False(ui.UIDialogue.activeSelf);
	}

	[Fact]
	public void InfoBarShowsSavedCountsAndItsGemsButtonOpensTheShop()
	{
		// The values are set before Restart so that the reloaded scene reads them: 140 exp shows
		// as level 2 with 40/100 toward the next.
		PlayerPrefs.SetInt("gems", 7);
		PlayerPrefs.SetInt("exp", 140);
		Restart();
		Run("call GameUI.ChangeState Map", "wait 0.5");
		var info = Screen<UIInfo>();
		Assert.Equal(new[] { "7", "2", "40/100" }, new[] { info.gemsText.text, info.levelText.text, info.levelProgressText.text });
		Run("call UIInfo.GemsButton");
		Assert.True(ui.UIShop.activeSelf);
	}

	[Fact]
	public void ScreenShapeSetsTheScalerAndScreenScale()
	{
		var scaler = Find<UICameraScript>().UICanvas.GetComponent<UnityEngine.UI.CanvasScaler>();
		Assert.Equal(new Vector2(640, 1136), scaler.referenceResolution);
		Assert.Equal(0f, scaler.matchWidthOrHeight);
		// The default reference is portrait 640×1136 matched on width.
		Assert.Equal(1.6875f, GameState.screenScale);

		// The landscape 1920×1080 screen swaps the reference to 1136×640 and sizes the screenshot
		// render texture to the screen width.
		Run("screen 1920 1080 LandscapeLeft");
		Assert.True(GameState.landscape);
		Assert.Equal(new Vector2(1136, 640), scaler.referenceResolution);
		Assert.Equal(1.6875f, GameState.screenScale);
		Assert.Equal(1920, state.inGamescreenshotRenderTexture.width);
		// The change reaches the editor's toolbar.
		Assert.NotNull(GameState.buildingPieces.GetBuildingPiece("Tile03", pieceType.Track).button);

		// A portrait screen wider than 640:1136 matches the height.
		Run("screen 1200 1920 Portrait");
		// 1200/1920 = 0.625 is wider than 640/1136 ≈ 0.563, so the scaler matches height and the
		// scale becomes 1920/1136 ≈ 1.690.
		Assert.Equal(1f, scaler.matchWidthOrHeight);
		Assert.Equal(1920 / 1136f, GameState.screenScale, 4);
	}

	[Fact]
	public void ButtonSquashAnimatesOncePerPressAndRestoresItsScale()
	{
		ui.ShowDialogue("Hello", "World");
		Run("frames 1");
		var squash = Screen<UIDialogue>().okButton.GetComponent<ButtonSquash>();
		EventTrigger.Entry down = squash.GetComponent<EventTrigger>().triggers.Single(e => e.eventID == EventTriggerType.PointerDown);
		// The PointerDown callback is invoked directly; a second press mid-animation changes the
		// scale again, and after 0.5 s it is back to one.
		down.callback.Invoke(new BaseEventData());
		Run("frames 5");
		Vector3 squashed = squash.transform.localScale;
		Assert.NotEqual(Vector3.one, squashed);
		down.callback.Invoke(new BaseEventData());
		Run("frames 1");
		Assert.NotEqual(squashed, squash.transform.localScale);
		Run("wait 0.5");
		Assert.Equal(Vector3.one, squash.transform.localScale);
	}

	[Fact]
	public void DottedCircleBouncesBackAndUpdatesTheShotsAfterADelay()
	{
		Run("call GameUI.ChangeState Game");
		state.shotsCount = 3;
		Run("call GameUI.DottedCircleActive true", "frames 3");
		Assert.True(ui.dottedCircle.activeSelf);
		// Three frames in, the circle is still growing and the shots text is empty; by 0.6 s the
		// text shows 3 and the scale is back to one.
		Assert.True(ui.dottedCircle.transform.localScale.x < 1f);
		Assert.Equal("", Screen<UIGame>().shotsText.text);
		Run("wait 0.6");
		Assert.Equal("3", Screen<UIGame>().shotsText.text);
		Assert.Equal(Vector3.one, ui.dottedCircle.transform.localScale);
		Assert.Contains("uiAimingReady UI High", AudioOutput.Played);
		Run("call GameUI.PlayButtonSfx false", "call GameUI.PlayDialogueSfx false", "call GameUI.DottedCircleActive false");
		// Only the last two sounds of the three calls are checked.
		Assert.Equal(new[] { "uiButtonDown UI High", "uiWhooshOut UI High" }, AudioOutput.Played.Skip(AudioOutput.Played.Count - 2));
		Assert.False(ui.dottedCircle.activeSelf);
	}

	[Fact]
	public void HelpersCentreAnObjectAndFindAChildByTag()
	{
		GameObject holder = new GameObject("Holder");
		holder.transform.position = new Vector3(1, 2, 3);
		// Adding CenterGameObject moves its object to the origin.
		holder.AddComponent<CenterGameObject>();
		Assert.Equal(Vector3.zero, holder.transform.position);

		GameObject child = new GameObject("Child") { tag = "Particles" };
		child.AddComponent<TextMeshProUGUI>();
		child.transform.SetParent(holder.transform);
		// The child is found by tag, and an unused tag gives null.
		Assert.Same(child.GetComponent<TextMeshProUGUI>(), holder.FindComponentInChildWithTag<TextMeshProUGUI>("Particles"));
		Assert.Null(holder.FindComponentInChildWithTag<TextMeshProUGUI>("Ball"));
	}

	[Fact]
	public void EasingsLandOnTheirEndValues()
	{
		// Read as start 1 and change 4, both easings reach 1 + 4 = 5 when time 2 equals duration
		// 2, and QuadEaseIn at time 0 returns the start value 1.
		Assert.Equal(5f, GameState.QuadEaseIn(2f, 1f, 4f, 2f));
		Assert.Equal(5f, GameState.BounceEaseOut(2f, 1f, 4f, 2f), 4);
		Assert.Equal(1f, GameState.QuadEaseIn(0f, 1f, 4f, 2f));
	}
}
