/*
 * Exercises the chest screen and the player-name dialog by feeding scripted commands to Run (UI
 * calls, field sets and simulated waits), then reading the texts, button visibility and static
 * GameState counters they leave. Opening, countdown text, gem price, the advert path and rewards
 * are each checked. Restart confirms that names, timers, tokens and cards are read back from the
 * save.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChestTests : SceneTest
{
	UIChestInfo chest => Screen<UIChestInfo>();

	void OpenMap() => Run("call GameUI.ChangeState Map", "wait 0.5");

	[Fact]
	public void PlayerNameIsAskedChangedKeptAndAnEmptyOneRefused()
	{
		Run("call GameUI.ChangeState ChangePlayerName");
		var dialog = Screen<UIChangeName>();
		Assert.Equal("What's your name?", dialog.currentNameText.text);
		// The value set is only spaces, so the name is refused, the dialog stays open and the
		// stored name keeps None.
		Run("set UIChangeName.nameField.text    ", "call UIChangeName.Change");
		Assert.Equal("Please enter a name.", Screen<UIDialogue>().message.text);
		Assert.True(ui.UIChangeName.activeSelf);
		Assert.Equal("None", state.playerName);

		// The name is set as " Ann " with blanks round it and shown as Ann, so surrounding blanks
		// are trimmed.
		Run("call UIDialogue.okClick", "set UIChangeName.nameField.text  Ann ", "call UIChangeName.Change");
		Assert.Equal("Name Changed!", Screen<UIDialogue>().title.text);
		Assert.Equal("Your new name is Ann", Screen<UIDialogue>().message.text);
		Assert.False(ui.UIChangeName.activeSelf);

		Restart();
		Run("call GameUI.ChangeState ChangePlayerName");
		Assert.Equal("Current name: Ann", Screen<UIChangeName>().currentNameText.text);
	}

	[Fact]
	public void ReadyChestOpensThenCountsDownAndOpenNowSpendsGems()
	{
		// This shared course is what the gem-bought opening at the end of the test downloads into
		// the save folder.
		Write("server/shared/1201.txt", "name=Shared One\ncode=\nmode=Default\npar=2\ntime=9\nStart Obstacle 0 0 0 0 0 0\n");
		OpenMap();
		Run("call UIMap.ChestButton 0");
		Assert.Equal("Ready to open!", chest.chestTimerText.text);
		Assert.True(chest.openButton.activeSelf && !chest.watchAdButton.activeSelf);
		Run("call UIChestInfo.OpenButton", "wait 0.5");
		Assert.Equal(gameState.OpenChest, GameState.currentGameState);
		Assert.InRange(GameState.gemsCount, 1, 2);
		Assert.Equal(2, GameState.commonTokenCount);

		Run("call GameUI.ChangeState Map", "wait 0.5", "call UIMap.ChestButton 0");
		// The countdown restarts at four hours and reads 3h 59m once a few seconds have gone. The
		// price of 24 fits one gem per started ten minutes left; likewise 25 minutes (2.5 steps)
		// costs 3 and 10.5 minutes (1.05 steps) costs 2 below.
		Assert.Equal("Opens in 3h 59m", chest.chestTimerText.text);
		Assert.Equal("24", chest.chestPriceText.text);
		Assert.True(chest.openNowButton.activeSelf && chest.watchAdButton.activeSelf && !chest.openButton.activeSelf);

		int gems = GameState.gemsCount;
		// With too few gems the open-now button sends the player to the shop and spends nothing.
		Run("call UIChestInfo.OpenNowButton");
		Assert.True(ui.UIShop.activeSelf);
		Assert.Equal(gems, GameState.gemsCount);
		Run("call GameUI.ChangeState Map");
		Assert.False(ui.UIShop.activeSelf);

		// With exactly the price of 24 the chest opens, and only its random reward of 1 or 2 gems
		// is left.
		GameState.gemsCount = 24;
		Run("call UIChestInfo.OpenNowButton", "wait 0.5");
		Assert.Equal(gameState.OpenChest, GameState.currentGameState);
		Assert.InRange(GameState.gemsCount, 1, 2);
		Assert.True(File.Exists(Path.Combine(save, "downloaded", "1201.txt")));
		Assert.Equal("1 new courses downloaded", Screen<UIEditorMenu>().downloadInfoText.text);
	}

	[Fact]
	public void ChestTypesListTheirContents()
	{
		OpenMap();
		Run("call UIMap.ChestButton 1");
		Assert.Equal(new[] { "COMMON CHEST", "5", "1-3", "5", "1\n<size=60%>EPIC" }, new[] { chest.chestTypeText.text, chest.cardsValueText.text, chest.gemsValueText.text, chest.tokensValueText.text, chest.specialTokensText.text });
		// Show is called directly here: its first argument 2 gives the advanced chest, while
		// ChestButton 2 gives the basic one.
		chest.Show(2, 0, DateTime.Now);
		Assert.Equal(new[] { "ADVANCED CHEST", "7", "3-5", "10" }, new[] { chest.chestTypeText.text, chest.cardsValueText.text, chest.gemsValueText.text, chest.tokensValueText.text });
		Assert.Equal("Chest03", chest.chestModel.name);
		Run("call UIMap.ChestButton 2");
		Assert.Equal("BASIC CHEST", chest.chestTypeText.text);
		Assert.True(chest.openAdButton.activeSelf && !chest.openButton.activeSelf);
		Assert.False(chest.specialTokensHolder.activeSelf);
	}

	[Fact]
	public void CountdownFormatsAndPriceRounding()
	{
		OpenMap();
		// Under an hour the countdown shows minutes and two-digit seconds, 245.5 s as 4m 05s; from
		// an hour it shows hours and two-digit minutes.
		chest.Show(0, 0, DateTime.Now.AddSeconds(245.5));
		Assert.Equal("Opens in 4m 05s", chest.chestTimerText.text);
		Assert.Equal("1", chest.chestPriceText.text);
		chest.Show(0, 0, DateTime.Now.AddMinutes(25));
		Assert.Equal("3", chest.chestPriceText.text);
		chest.Show(0, 0, DateTime.Now.AddMinutes(10.5));
		Assert.Equal("2", chest.chestPriceText.text);
		chest.Show(0, 0, DateTime.Now.AddHours(2).AddMinutes(7.5));
		Assert.Equal("Opens in 2h 07m", chest.chestTimerText.text);
	}

	[Fact]
	public void AdvertClosesAfterASecondAndMakesTheChestReady()
	{
		state.timeOfStarsChest = DateTime.Now.AddHours(1);
		OpenMap();
		Run("call UIMap.ChestButton 1", "call UIChestInfo.WatchAdButton");
		Assert.True(ui.UIDebugAd.activeSelf);
		Run("wait 0.9");
		Assert.True(ui.UIDebugAd.activeSelf);
		Run("wait 0.2");
		Assert.False(ui.UIDebugAd.activeSelf);
		Assert.Equal("Ready to open!", chest.chestTimerText.text);

		Restart();
		Assert.True(state.timeOfStarsChest <= DateTime.Now);
		Assert.True(state.timeOfMainChest <= DateTime.Now);
	}

	[Fact]
	public void AdvertChestOpensAfterItsAdvert()
	{
		OpenMap();
		// The basic chest's open button plays the advert first; 1.1 s lets it close and 0.5 s more
		// lets the chest open.
		Run("call UIMap.ChestButton 2", "call UIChestInfo.OpenButton", "wait 1.1", "wait 0.5");
		Assert.Equal(gameState.OpenChest, GameState.currentGameState);
		Assert.Equal(2, GameState.commonTokenCount);
		Assert.False(ui.UIChestInfo.activeSelf);
	}

	[Fact]
	public void ChestTimersAndRewardsAreSavedAndReadBack()
	{
		OpenMap();
		Run("call UIMap.ChestButton 1", "call UIChestInfo.OpenButton", "wait 0.5");
		Assert.True(GameState.pathChestOpened);
		Assert.Equal(1, GameState.epicTokenCount);
		Assert.Equal(5, GameState.commonTokenCount);
		int cards = 0;
		// The chest's cards are counted as the maxCount of decoration pieces below 1000, matching
		// the five the common chest listed.
		foreach (BuildingPieces.BuildingPiece p in GameState.buildingPieces.pieces)
			if (p.type == pieceType.Decoration && p.maxCount < 1000) cards += p.maxCount;
		Assert.Equal(5, cards);
		DateTime next = state.timeOfStarsChest;
		// The next star chest is due in four hours, less the seconds the test has taken.
		Assert.InRange((next - DateTime.Now).TotalHours, 3.99, 4.0);

		Restart();
		Assert.Equal(next, state.timeOfStarsChest);
		Assert.True(GameState.pathChestOpened);
		Assert.Equal(5, GameState.commonTokenCount);
		Assert.Equal(5, GameState.buildingPieces.pieces.FindAll(p => p.type == pieceType.Decoration && p.maxCount < 1000).Sum(p => p.maxCount));
	}
}
