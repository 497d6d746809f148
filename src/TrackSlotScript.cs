/*
 * Drives one course slot in the editor menu: Init fills its labels, icons and buttons from the
 * slot's data and loads its thumbnail via RefreshScreenshot. PointerDown, Update and PointerClick
 * share the pointerDown flag and the accumulated drag distance to tell a tap from a drag, and only
 * a tap calls Pressed. The action methods pass the slot's trackId, slotId or code on to the editor
 * menu or GameState. A negative trackId marks an empty slot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.IO;

using PrileZoNetwork;

public class TrackSlotScript : MonoBehaviour {

	public levelType levelType;

	// Script data
	public int slotId;
	public string code;
	public string levelName;
	public int trackId;

	public int levelMode;

	// UI Elements
	public RawImage image;
	public TextMeshProUGUI levelNameText;
	public GameObject iconAdd;
	public GameObject iconPlay;
	public GameObject iconEdit;

	public GameObject deleteButton;
	public GameObject editButton;
	public GameObject playButton;

	public GameObject shareCodeButton;

	public TextMeshProUGUI levelTypeText;
	public Image levelTypeImage;

	public Color myLevelColor;
	public Color liveLevelColor;
	public Color downloadedLevelColor;

	private DateTime screenshotTime = DateTime.Now;

	private bool pointerDown = false;

	private Vector2 dragStart = Vector2.zero;
	/// <summary>
	/// Sum of vertical pointer movement since PointerDown, in screenScale units; PointerClick
	/// treats 5 or more as a drag.
	/// </summary>
	private float dragAmount = 0;

	private Texture2D tex;

	public GameObject courseRating;
	public Image upvotesImage;
	public TextMeshProUGUI upvotesText;
	public TextMeshProUGUI downvotesText;

	public Image levelModeImage;
	public Sprite[] levelModeImages;

	private void Awake() {

		tex = new Texture2D(2, 2);
		
		this.dragStart = Vector2.zero;
		this.dragAmount = 0;
	}

	private void Update() {
	
		if(pointerDown) {
			Vector2 currentPointerPosition = Input.mousePosition/GameState.screenScale;
			// Adds this frame's vertical distance and moves the reference point, so back-and-forth
			// movement still adds up: moving up 3 then down 4 gives 7.
			this.dragAmount += Mathf.Abs((this.dragStart - currentPointerPosition).y);
			this.dragStart = currentPointerPosition;
		}
	}

	public void Pressed() {
		
		// An empty WIP slot opens the level type picker; filled Shared and Downloaded slots are
		// opened with 0 as Play does, all others with 1 as Edit does.
		if(this.levelType == levelType.WIP && this.trackId < 0) {
			GameState.Instance.gameUI.UILevelType.GetComponent<UILevelType>().Show(this.trackId);
		} else {
			GameState.Instance.gameUI.UIEditorMenu.GetComponent<UIEditorMenu>().TrackSlotSelected(this.trackId, this.levelType, (this.levelType == levelType.Shared || this.levelType == levelType.Downloaded) ? 0 : 1, 0);
		}
	}

	public void ShareCode() {
	
		GameState.Instance.ShareLevelCode(trackId, code);
	}
	
	public void Delete() {
		
		// DeleteConfirmed is passed as the callback, so nothing is deleted until the player
		// confirms.
		GameState.Instance.gameUI.ShowYesNoDialogue("Delete course", "Delete \"" + this.levelName + "\"?", DeleteConfirmed);
	}

	public void DeleteConfirmed() {
	
		GameState.Instance.gameUI.UIEditorMenu.GetComponent<UIEditorMenu>().DeleteTrackSlot(this.slotId, this.levelType);
	}

	public void Edit() {
		
		GameState.Instance.gameUI.UIEditorMenu.GetComponent<UIEditorMenu>().TrackSlotSelected(this.trackId, this.levelType, 1, 0);
	}

	public void Play() {
	
		GameState.Instance.gameUI.UIEditorMenu.GetComponent<UIEditorMenu>().TrackSlotSelected(this.trackId, this.levelType, 0, 0);
	}

	public void RefreshScreenshot() {
		
		if(this.trackId < 0) {
			this.image.enabled = false;
			// Empty slots hide the thumbnail and use the menu's second slot sprite as their
			// background.
			this.gameObject.GetComponent<Image>().sprite = GameState.Instance.gameUI.UIEditorMenu.GetComponent<UIEditorMenu>().slotSprites[1];
		} else {
			
			string screenshotPath = string.Empty;
			// WIP and Shared thumbnails use six-digit padding (trackId 42 reads
			// editor_track_000042.jpg), downloaded ones none (downloaded/42.jpg); other types
			// leave the path empty, which File.Exists reports as missing.
			if(this.levelType == levelType.WIP || this.levelType == levelType.Shared) {
				screenshotPath = GameState.persistentDataPath + "/editor_track_" + trackId.ToString("D6") + ".jpg";
			} else if(this.levelType == levelType.Downloaded) {
				screenshotPath = GameState.persistentDataPath + "/downloaded/" + trackId + ".jpg";
			}
			
			if(File.Exists(screenshotPath)) {
				DateTime t = File.GetCreationTime(screenshotPath);

				// The file is reread only when its creation time differs from the last load,
				// avoiding a disk read and decode on every refresh.
				if(t != this.screenshotTime) {				

					byte[] data = File.ReadAllBytes(screenshotPath);

            		tex.LoadImage(data);
					this.image.texture = tex;

					data = null;
					this.screenshotTime = t;
				}
			} else {
				this.image.texture = Resources.Load<Texture>(GameState.UITexturesPath + "level-thumb-empty");
			}
		}
	}

	public void Init() {
	
		// Every icon and button is reset to a default first so a reused slot keeps nothing from
		// its previous data.
		RefreshScreenshot();

		this.iconAdd.SetActive(false);
		this.iconPlay.SetActive(false);
		this.iconEdit.SetActive(false);
		this.editButton.SetActive(false);
		this.playButton.SetActive(false);
		this.deleteButton.SetActive(true);
		this.shareCodeButton.SetActive(false);
		
		this.courseRating.SetActive(false);

		if(this.trackId < 0) {
			this.iconAdd.SetActive(true);
			this.editButton.SetActive(false);
			this.playButton.SetActive(false);
			this.deleteButton.SetActive(false);
			
			this.levelNameText.text = string.Empty;
			this.levelTypeText.text = string.Empty;
			this.levelTypeImage.enabled = false;
			this.levelModeImage.enabled = false;

		} else {
		
			// A level with no name but a share code shows the code in upper case.
			if(this.levelName.Equals(string.Empty) && !this.code.Equals(string.Empty)) {
				this.levelNameText.text = this.code.ToUpper();
			} else {
				this.levelNameText.text = this.levelName;
			}

			if(this.levelType == levelType.WIP) {
				
				this.levelTypeText.text = "My Level";
				this.levelTypeImage.enabled = true;
				this.levelTypeImage.color = myLevelColor;
				this.levelModeImage.enabled = true;
				
			} else if(this.levelType == levelType.Shared) {
			
				this.shareCodeButton.SetActive(true);

				this.levelTypeText.text = "Live";
				this.levelTypeImage.enabled = true;
				this.levelTypeImage.color = liveLevelColor;
				this.levelModeImage.enabled = true;
				
				int levelId = TrackManager.LevelCodeToLevelId(code);
				TrackManager.Instance.GetLevelRating(levelId, trackId, this.levelType, this.upvotesText, this.downvotesText, this.upvotesImage, this.courseRating, true);
		
			} else if(this.levelType == levelType.Downloaded) {
				
				this.levelTypeText.text = "Downloaded";
				this.levelTypeImage.enabled = true;
				this.levelTypeImage.color = downloadedLevelColor;
				this.levelModeImage.enabled = false;
				
			} else {
				this.levelTypeText.text = string.Empty;
				this.levelTypeImage.enabled = false;
				this.levelModeImage.enabled = false;
			}

			// Runs for every non-empty slot, even when the image is disabled, so levelMode must be
			// a valid index into levelModeImages.
			this.levelModeImage.sprite = this.levelModeImages[this.levelMode];
		}
	}

	public void PointerDown() {
		
		this.pointerDown = true;

		this.dragAmount = 0;

		this.dragStart = Input.mousePosition/GameState.screenScale;
		GameState.Instance.gameUI.PlayButtonSfx(false);
	}

	public void PointerClick() {

		// A tap needs a PointerDown on this slot and under 5 units of vertical movement; anything
		// more counts as a drag and calls nothing.
		if(this.dragAmount < 5 && this.pointerDown) {
			Pressed();
			GameState.Instance.gameUI.PlayButtonSfx(true);
		}

		this.pointerDown = false;
	
		this.dragAmount = 0;
	}

	private void OnDestroy() {
		if(tex != null) {
			DestroyImmediate(tex);
		}
	}
}
