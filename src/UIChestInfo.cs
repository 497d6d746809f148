/*
 * Shows a dialogue about one chest. It loads the chest's model under a holder, fills in the reward
 * texts by chest type, and refreshes a countdown and the visible action buttons by chest mode on
 * every frame. Show must run first, because it sets the type, mode and open time that Update
 * reads. The buttons pass actions to GameState and the map: watching an ad, paying gems to skip
 * the wait, or opening a ready chest. Awake stores the background colour and dialogue scale, and
 * each Show puts them back before easing the dialogue in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;

public class UIChestInfo : MonoBehaviour
{	
    public GameObject background;
    public GameObject dialogue;
	public Vector3 tokensValueTextPos = Vector3.zero;

	private Color bgcolor;
    private Vector3 scale;

    private int chestType;
	private int chestMode;
	public DateTime openTime;

    public GameObject chestHolder;
    public GameObject chestModel;
    public TextMeshProUGUI chestTypeText;
    public TextMeshProUGUI chestTimerText;
    public TextMeshProUGUI chestPriceText;
    public TextMeshProUGUI cardsValueText;
	public TextMeshProUGUI gemsValueText;
    public TextMeshProUGUI tokensValueText;
    public TextMeshProUGUI specialTokensText;
    public GameObject specialTokensHolder;
    public GameObject watchAdButton;
    public GameObject openAdButton;
    public GameObject openNowButton;
    public GameObject openButton;

	void Awake()
	{
		bgcolor = background.GetComponent<Image>().color;
		scale = dialogue.transform.localScale;
	}

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateChestTimer();
	}
	
	public void Show(int _chestType, int _chestMode, DateTime _openTime)
	{
		chestType = _chestType;
		openTime = _openTime;
		chestMode = _chestMode;

		// The previous model is destroyed at once, so the holder never has two models in the same
		// frame.
		if (chestModel != null)
			DestroyImmediate(chestModel);
		
		// The prefab name is "Chest0" plus type + 1, so type 0 loads "Chest01" and type 2 loads
		// "Chest03".
		chestModel = Instantiate(Resources.Load(GameState.prefabsPath + "Chest0" + (chestType + 1)), Vector3.zero, Quaternion.identity) as GameObject;
		chestModel.transform.SetParent(chestHolder.transform, false);
		// Passing true includes inactive children, so they also move to the UI layer.
		foreach (Transform t in chestModel.GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = LayerMask.NameToLayer("UI");

		string cardText = string.Empty;
		string gemText = string.Empty;
		string tokenText = string.Empty;
		string specialText = string.Empty;

		// Any type other than 0, 1 or 2 leaves all four value strings empty and keeps the earlier
		// title, token position and holder state.
		if (chestType == 0)
		{
			chestTypeText.text = "BASIC CHEST";

			cardText = "3";
			gemText = "1-2";
			tokenText = "2";
			// The basic chest hides the special tokens, so the tokens text moves to x 0 and keeps
			// the configured y and z.
			tokensValueText.transform.localPosition = new Vector3(0f, tokensValueTextPos.y, tokensValueTextPos.z);
			specialTokensHolder.SetActive(false);
		}
		else if (chestType == 1)
		{
			chestTypeText.text = "COMMON CHEST";
			
			cardText = "5";
			gemText = "1-3";
			tokenText = "5";
			tokensValueText.transform.localPosition = tokensValueTextPos;
			specialText = "1\n<size=60%>EPIC";
			specialTokensHolder.SetActive(true);
		}
		else if (chestType == 2)
		{
			chestTypeText.text = "ADVANCED CHEST";

			cardText = "7";
			gemText = "3-5";
			tokenText = "10";
			tokensValueText.transform.localPosition = tokensValueTextPos;
			specialText = "3\n<size=60%>EPIC";
			specialTokensHolder.SetActive(true);
		}
		
		cardsValueText.text = cardText;
		gemsValueText.text = gemText;
		tokensValueText.text = tokenText;
		specialTokensText.text = specialText;
		
		// This runs before activation, so the timer and buttons are already right on the first
		// visible frame.
		UpdateChestTimer();

		gameObject.SetActive(true);

		background.GetComponent<Image>().color = bgcolor;
		dialogue.transform.localScale = scale;

		StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
		
		GameState.Instance.gameUI.PlayDialogueSfx(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void UpdateChestTimer()
	{
		// Modes 0 and 1 wait for openTime, and mode 2 is always ready and offers the ad-open
		// button. Any other mode leaves the texts and buttons unchanged.
		if (chestMode == 0 || chestMode == 1)
		{
			TimeSpan coolDown = openTime - UnbiasedTime.Instance.Now();

			if (coolDown.TotalSeconds > 0)
			{
				string timeLeft = string.Empty;
				// Under an hour the text reads like "45m 07s", and otherwise like "2h 05m".
				if (coolDown.Hours < 1)
					timeLeft = string.Format("{0}m {1:D2}s", coolDown.Minutes, coolDown.Seconds);
				else
					timeLeft = string.Format("{0}h {1:D2}m", coolDown.Hours, coolDown.Minutes); 

				chestTimerText.text = "Opens in " + timeLeft;
				// The price is one gem per started 10 minutes. For example, 25.5 minutes gives
				// 2.55, which rounds up to 3.
				chestPriceText.text = Mathf.CeilToInt((float)coolDown.TotalMinutes / 10f).ToString();

				watchAdButton.SetActive(true);
				openNowButton.SetActive(true);

				openButton.SetActive(false);
				openAdButton.SetActive(false);
			}
			else
			{
				chestTimerText.text = "Ready to open!";

				openButton.SetActive(true);
				watchAdButton.SetActive(false);
				openNowButton.SetActive(false);					
				openAdButton.SetActive(false);
			}
		}
		else if (chestMode == 2)
		{
			chestTimerText.text = "Ready to open!";

			openAdButton.SetActive(true);
			openButton.SetActive(false);
			watchAdButton.SetActive(false);
			openNowButton.SetActive(false);
		}
    }

    public void WatchAdButton()
    {
        GameState.Instance.PlayAd(chestMode);
    }

    public void OpenNowButton()
    {
		// The cooldown is worked out again from GameState's stored time, not from openTime, using
		// the same rounding as the shown price.
		if (chestMode == 0)
        {
			TimeSpan coolDown = GameState.Instance.timeOfMainChest - UnbiasedTime.Instance.Now();
			int penalty = Mathf.CeilToInt((float)coolDown.TotalMinutes / 10f);
	        // If there are too few gems, the UI switches to the shop and nothing changes.
	        if (GameState.gemsCount >= penalty)
	        {
            	// Setting the stored time to now and writing it under its key ends the cooldown.
            	// The map then opens the chest, the gems are taken, and the state is saved and the
            	// info refreshed.
            	GameState.Instance.timeOfMainChest = UnbiasedTime.Instance.Now();
				GameState.Instance.WriteTimestamp("unbiasedmain", GameState.Instance.timeOfMainChest);

				// Only the main chest asks for a new pack. The flag is true when currentPathButton
				// % 6 is 5 (for example 11), there are no locked in-game tracks, and
				// pathChestOpened is set.
				TrackManager.Instance.DownloadNewPack(GameState.Instance.gameUI.UIEditorMenu.GetComponent<UIEditorMenu>().downloadInfoText, (GameState.currentPathButton % 6 == 5 && TrackManager.Instance.GetLockedInGameTrackCount() == 0 && GameState.pathChestOpened));
				GameState.Instance.gameUI.UIMap.GetComponent<UIMap>().OpenChest(chestType, chestMode);

				GameState.gemsCount -= penalty;
				
				GameState.Instance.SaveBase();
				GameState.Instance.gameUI.UIInfo.GetComponent<UIInfo>().Refresh();
	        }
	        else
	        {
	            GameState.Instance.gameUI.ChangeState(gameState.Shop);
	        }
		}
		else if (chestMode == 1)
		{
			TimeSpan coolDown = GameState.Instance.timeOfStarsChest - UnbiasedTime.Instance.Now();
			int penalty = Mathf.CeilToInt((float)coolDown.TotalMinutes / 10f);
	        if (GameState.gemsCount >= penalty)
	        {
            	GameState.Instance.timeOfStarsChest = UnbiasedTime.Instance.Now();
				GameState.Instance.WriteTimestamp("unbiasedstar", GameState.Instance.timeOfStarsChest);

				GameState.Instance.gameUI.UIMap.GetComponent<UIMap>().OpenChest(chestType, chestMode);

				GameState.gemsCount -= penalty;
				
				GameState.Instance.SaveBase();
				GameState.Instance.gameUI.UIInfo.GetComponent<UIInfo>().Refresh();
	        }
	        else
	        {
	            GameState.Instance.gameUI.ChangeState(gameState.Shop);
	        }
		}
		else if (chestMode == 2)
		{
		}
    }

    /// <summary>
    /// Timed chests open through the map, and mode 2 plays an ad instead.
    /// </summary>
    public void OpenButton()
    {
		if (chestMode == 0 || chestMode == 1)
			GameState.Instance.gameUI.UIMap.GetComponent<UIMap>().OpenChest(chestType, chestMode);
		else if (chestMode == 2)
        	GameState.Instance.PlayAd(chestMode);
    }
}
