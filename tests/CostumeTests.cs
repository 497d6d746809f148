/*
 * Exercises the costume screen: the carousel driven by simulated mouse drags, the tabs, social and
 * purchase unlocks, the token gift box and the models put on the ball. Costumes are unlocked or
 * equipped straight through state.costumes before the screen opens. Restart checks what is read
 * back from the save.
 */
using System.IO;
using System.Linq;
using SA.IOSNative.StoreKit;
using UnityEngine;
using Xunit;

public class CostumeTests : SceneTest
{
	UICostumes costumes => Screen<UICostumes>();
	Costumes catalogue => state.costumes;
	GameObject body => state.ball.GetComponent<Ball>().body;

	// A slow drag in the lower half moves the carousel by whole buttons (145 units of 1.6875 px).
	static string DragItems(int items) => Run("mouse down 1000 500", "mouse hold " + (1000 - items * 244.6875f) + " 500", "mouse up " + (1000 - items * 244.6875f) + " 500", "wait 1");

	/// <summary>
	/// Each worn model is named type:costume, as in Eye:Eye-Googly.
	/// </summary>
	string[] Models() => body.transform.Cast<Transform>().Select(t => t.name).ToArray();

	[Fact]
	public void CarouselDragsFlicksSnapsAndEquipsTheCentredCostume()
	{
		// Googly Eyes is unlocked and worn before the screen opens, so the carousel starts centred
		// on it.
		catalogue.GetCostume("Eye-Googly", costumeType.Eye).unlocked = true;
		catalogue.CostumeSelected("Eye-Googly", costumeType.Eye, body, true);
		Run("call GameUI.ChangeState Costumes", "frames 1");
		Assert.Equal(1, costumes.selectedItemIndex);
		Assert.Equal("Googly Eyes", costumes.itemNameText.text);
		Assert.Equal(new[] { "Eye:Eye-Googly" }, Models());

		// A flick in the lower half carries the carousel on, then it snaps to a locked costume.
		Run("mouse down 540 500", "mouse hold 300 500", "mouse hold 100 500", "mouse up 50 500", "wait 2");
		Assert.Equal(4, costumes.selectedItemIndex);
		Assert.Equal("Laser Eyes", costumes.itemNameText.text);
		Assert.Equal(costumes.colorLocked, costumes.itemNameText.color);
		Assert.True(costumes.buyButton.activeSelf && !costumes.fbButton.activeSelf);
		// Centring a locked costume takes the worn eyes off: no model is left and Costume-None is
		// equipped.
		Assert.Empty(Models());
		Assert.True(catalogue.GetCostume("Costume-None", costumeType.Eye).equipped);

		// A drag in the upper half turns the ball instead.
		Run("mouse down 500 1500", "mouse hold 300 1500", "mouse hold 100 1500", "mouse up 100 1500", "wait 1");
		Assert.Equal(4, costumes.selectedItemIndex);
		Assert.NotEqual(0f, state.ball.GetComponent<Rigidbody>().rotation.eulerAngles.y);

		Run("call UICostumes.TabSelected 2", "frames 1");
		Assert.Equal("Plain Ball", costumes.itemNameText.text);
		// In the skins tab, four buttons along is a costume won by following on Twitter; its
		// button unlocks Skin-Bird about a second later without moving the carousel.
		DragItems(4);
		Assert.Equal("Follow us on Twitter to get this costume", costumes.itemNameText.text);
		Assert.True(costumes.twButton.activeSelf);
		Run("call UICostumes.TwitterButton", "wait 1.1");
		Assert.True(catalogue.GetCostume("Skin-Bird", costumeType.Skin).unlocked);
		Assert.Equal(4, costumes.selectedItemIndex);

		Run("call UICostumes.ShareButton");
		Assert.True(File.Exists(Path.Combine(save, "share_screen.png")) && state.screenshotReady);
		Run("call GameUI.ChangeState MainMenu", "wait 0.5");
		Assert.False(state.mainMenuScene.activeSelf);
	}

	[Fact]
	public void ALockedCostumeWhosePartsAreNotAllMeshesIsShownGreyed()
	{
		// A model with a mesh child is handed in under the characters path, so the fourth slot
		// gets it rather than a placeholder and its renderer shows the locked material.
		var model = new GameObject("Eye-Star");
		var mesh = new GameObject("Mesh");
		mesh.AddComponent<MeshRenderer>();
		mesh.transform.SetParent(model.transform, false);
		Resources.Add(GameState.charactersPath + "Eye-Star", model);
		Run("call GameUI.ChangeState Costumes", "frames 1");
		Assert.Equal(5, costumes.costumeSlotsHolder.childCount);
		Assert.Same(costumes.lockedCostumeMaterial, costumes.costumeSlotsHolder.GetChild(3).GetComponentsInChildren<MeshRenderer>(true).Single(r => r.gameObject.name == "Mesh").material);
		DragItems(3);
		Assert.Equal("Star Eyes", costumes.itemNameText.text);
	}

	[Fact]
	public void GiftBoxSpendsTokensOnTheThirdPunchAndGivesACostume()
	{
		GameState.commonTokenCount = 10;
		Run("call GameUI.ChangeState Map", "wait 0.5", "call GameUI.ChangeState Costumes", "wait 0.5");
		Assert.True(costumes.commonButton.activeSelf && !costumes.rareButton.activeSelf);
		// The first two punches spend nothing; the third takes the whole price of 10 tokens and
		// opens the gift.
		Run("call UICostumes.NewCostumeButton 0", "call UICostumes.PunchGift", "call UICostumes.PunchGift");
		Assert.Equal(10, GameState.commonTokenCount);
		Assert.False(costumes.giftOpened);
		Run("call UICostumes.PunchGift");
		Assert.Equal(0, GameState.commonTokenCount);
		Assert.Equal("New COMMON Costume!", costumes.newText.text);
		// Searching the three costume types by ids 0 to 4 must find exactly one unlocked costume
		// besides Costume-None, which is the prize.
		Costumes.Costume prize = Enumerable.Range(0, 3).SelectMany(t => Enumerable.Range(0, 5).Select(i => catalogue.GetCostumeById((costumeType)t, i))).Single(c => c.unlocked && c.name != "Costume-None");
		Assert.True(prize.equipped && prize.tokenCategory == tokenCategory.Common && prize.iap_id != "");
		Assert.Equal(prize.description, costumes.newCostumeNameText.text);
		Assert.False(costumes.commonButton.activeSelf);
		Run("call UICostumes.ClaimGiftButton");
		Assert.False(costumes.openGiftUI.activeSelf);

		Restart();
		Assert.Equal(0, GameState.commonTokenCount);
		// The costume type is parsed from the name before its hyphen, as Hat from Hat-Crown.
		Assert.True(state.costumes.GetCostume(prize.name, (costumeType)System.Enum.Parse(typeof(costumeType), prize.name.Split('-')[0])).unlocked);
	}

	[Fact]
	public void AGiftAlreadyOwnedIsNotNew()
	{
		foreach (string name in new[] { "Eye-Googly", "Eye-Sleepy", "Hat-Cap", "Skin-Stripes" })
			catalogue.GetCostume(name, (costumeType)System.Enum.Parse(typeof(costumeType), name.Split('-')[0])).unlocked = true;
		GameState.commonTokenCount = 12;
		Run("call GameUI.ChangeState Costumes", "frames 1", "call UICostumes.NewCostumeButton 0", "call UICostumes.PunchGift", "call UICostumes.PunchGift", "call UICostumes.PunchGift");
		// With these four owned the heading lacks New, and 12 tokens less the price of 10 leave 2.
		Assert.Equal("COMMON Costume!", costumes.newText.text);
		Assert.Equal(2, GameState.commonTokenCount);
	}

	[Fact]
	public void EquippedCostumesAreSavedAndPutBackOnTheBall()
	{
		catalogue.GetCostume("Hat-Crown", costumeType.Hat).unlocked = true;
		catalogue.CostumeSelected("Hat-Crown", costumeType.Hat, body, true);
		// Selecting Costume-None with false takes the crown model off the ball, yet after the
		// restart the crown is still the equipped hat, so that call leaves the saved choice alone.
		catalogue.CostumeSelected("Costume-None", costumeType.Hat, body, false);
		Assert.Empty(Models());
		Restart();
		Assert.True(state.costumes.GetCostume("Hat-Crown", costumeType.Hat).equipped);
		Run("call GameUI.ChangeState Costumes", "frames 1");
		Assert.Equal(new[] { "Hat:Hat-Crown" }, Models());
	}

	[Fact]
	public void PurchaseUnlocksOnlyWhenTheStorePays()
	{
		Run("call GameUI.ChangeState Costumes", "frames 1");
		DragItems(4);
		// Laser Eyes shows an empty price, and the store reports failure until AnswerPaidForTest
		// makes it pay.
		Assert.Equal("", costumes.priceText.text);
		Run("call UICostumes.BuyButton");
		Assert.Equal("Purchase failed", Screen<UIDialogue>().title.text);
		Assert.False(catalogue.GetCostume("Eye-Laser", costumeType.Eye).unlocked);

		PaymentManager.Instance.AnswerPaidForTest();
		Run("call UIDialogue.okClick", "call UICostumes.BuyButton");
		Assert.False(ui.UIDialogue.activeSelf);
		Restart();
		Assert.True(state.costumes.GetCostume("Eye-Laser", costumeType.Eye).unlocked);
	}
}
