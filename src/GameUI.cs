/*
 * Switches the game's UI screens. Each screen has a method that takes an enabled flag and turns
 * its panel on or off. Turning a screen on usually also registers the new state with
 * GameState.Instance.ChangeGameState, resets the camera and sets the music. ChangeStateCoroutine
 * chooses which of these methods to call from the pair of current state and requested state.
 * Transitions that swap whole views are wrapped between FadeIn and FadeOut, so panels change
 * behind an opaque black overlay. Awake hides every panel first, so screens appear only through
 * these transitions.
 */
using DG.Tweening;
using TMPro;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
	//Public variables
	[Header("UI MAIN ELEMENTS")]
	public Camera UICamera;
	public GameObject UIPadding;

	[Header("UI MENUS")]
	public GameObject UIMainMenu;
	public GameObject UIMap;
	public GameObject UIGame;
	public GameObject UIGameOver;
	public GameObject UIEditorMenu;
	public GameObject UIEditor;
	public GameObject UIEditorPause;
	public GameObject UIPause;
	public GameObject UIPreGame;
	public GameObject UISettings;
	public GameObject UICostumes;
	public GameObject UIDialogue;
	public GameObject UIInfo;
	public GameObject UILevelInfo;
	public GameObject UIChangeName;
	public GameObject UIPublish;
	public GameObject UIOpenChest;
	public GameObject UILevelType;
	public GameObject UIShop;
	public GameObject UIPurchasePanel;
	public GameObject UIDebugAd;
	public GameObject UIChestInfo;
	public GameObject UITournament;
	public GameObject UIFadePanel;
	public GameObject dottedCircle;

	/// <summary>
	/// Scale captured in Awake. It is restored before each bounce, so a bounce cut off partway
	/// never becomes the starting size of the next one.
	/// </summary>
	private Vector3 dottedCircleScale;
	/// <summary>
	/// Handle of the running bounce, kept so a new activation can stop it first.
	/// </summary>
	private Coroutine dottedCircleBounceCoroutine;

	void Awake()
	{
		// Runs in Awake, so every panel starts hidden before any Start method runs.
		DisableAll();
		// Read after DisableAll; deactivating an object does not change its localScale.
		dottedCircleScale = GameState.Instance.gameUI.dottedCircle.transform.localScale;
	}

	void Start()
	{
	}	

	void Update()
	{
	}
		
	void DisableAll()
	{
		UIMainMenu.SetActive(false);
		UIMap.SetActive(false);
		UIMap.GetComponent<UIMap>().map.SetActive(false);
		UIGame.SetActive(false);
		UIGameOver.SetActive(false);
		UIEditorMenu.SetActive(false);
		UIEditor.SetActive(false);
		UIEditorPause.SetActive(false);
		UIPause.SetActive(false);
		UIPreGame.SetActive(false);
		UISettings.SetActive(false);
		UICostumes.SetActive(false);
		UIDialogue.SetActive(false);
		UIInfo.SetActive(false);
		UILevelInfo.SetActive(false);
		UIChangeName.SetActive(false);
		UIPublish.SetActive(false);
		UIOpenChest.SetActive(false);
		UILevelType.SetActive(false);
		UIShop.SetActive(false);
		UIPurchasePanel.SetActive(false);
		UIDebugAd.SetActive(false);
		UIChestInfo.SetActive(false);
		UITournament.SetActive(false);
		UIFadePanel.SetActive(false);
		dottedCircle.SetActive(false);
		// Same InitZoom(true) call that the Map, EditorMenu, Costumes, OpenChest and Tournament
		// screens make when they open.
		GameState.Instance.mainCamera.GetComponent<MainCamera> ().InitZoom (true);
	}

	/// <summary>
	/// The editor menu is told only while it is visible. The editor's tabs are rearranged even when
	/// its panel is hidden, so they are laid out correctly when it opens next.
	/// </summary>
	public void OrientationChanged()
	{
		if (UIEditorMenu.activeSelf)
		{
			UIEditorMenu.GetComponent<UIEditorMenu>().OrientationChanged();
		}
		UIEditor.GetComponent<UIEditor>().ArrangeTabs();
	}

	/// <summary>
	/// Runs as a coroutine so transitions can wait on fades. The caller returns before the
	/// transition finishes.
	/// </summary>
	public void ChangeState(gameState _state)
	{
		StartCoroutine(ChangeStateCoroutine(_state));
	}

	public IEnumerator ChangeStateCoroutine(gameState _state)
	{
		// Recorded before any branch runs. MainMenu reads it to tell whether it was reached from
		// Costumes. A pair with no matching branch changes nothing else, but previousGameState is
		// still overwritten.
		GameState.previousGameState = GameState.currentGameState;
        Debug.Log("ChangeState :" + _state.ToString() + " from " + GameState.currentGameState);

        if(GameState.currentGameState == gameState.PreLaunch)
        {
            if(_state == gameState.MainMenu)
                MainMenu(true);
        }
        else if (GameState.currentGameState == gameState.MainMenu)
        {
            if (_state == gameState.Game)
            {
                MainMenu(false);
                Play(true, true);
            }
            else if (_state == gameState.EditorMenu)
            {
                MainMenu(false);
                EditorMenu(true);
            }
            else if (_state == gameState.Map)
            {
                // Fades to black first, then swaps the menu for the map and clears the track while
                // the screen is covered.
                yield return StartCoroutine(FadeIn());
                MainMenu(false);
				TrackManager.Instance.ClearTrack();
                Map(true);
				yield return StartCoroutine(FadeOut());
            }
            else if (_state == gameState.Settings)
            {
                Settings(true);
            }
            else if (_state == gameState.Costumes)
            {
                // Started without yield, so the text fade runs alongside the switch instead of
                // delaying it.
                StartCoroutine(MainMenuHide());
                MainMenu(false);
                Costumes(true);
            }
            else if(_state == gameState.ChangePlayerName)
            {
                ChangePlayerName(true);
			}
            
        }
        else if (GameState.currentGameState == gameState.Game)
        {           
            // Leaving Game always hides the game panel first, whatever the target state is.
            Play(false, false);

            if (_state == gameState.MainMenu)
                MainMenu(true);
            else if (_state == gameState.GameOver)
                GameOver(true);
            else if (_state == gameState.Editor)
            {
                Editor(true, true, false);
            }
            else if (_state == gameState.Paused)
				Pause(true);
        }
        else if(GameState.currentGameState == gameState.GameOver)
        {
            // Publish opens on top of the game-over panel. Tournament hides that panel itself,
            // after its fade-in has covered the screen.
            if(_state != gameState.Publish && _state != gameState.Tournament)
                GameOver(false);

			if (_state == gameState.Game)
            {
                Play(true, true);
            }
            else if (_state == gameState.MainMenu)
            {
				GameState.Instance.floor.gameObject.SetActive (false);
                MainMenu(true);
            }
			else if(_state == gameState.GameOver)
			{
				// GameOver to GameOver hides the panel above and then shows it again, which
				// re-runs its entry steps (state and music).
				GameOver (true);
			}
			else if (_state == gameState.Map)
			{
				GameState.Instance.floor.gameObject.SetActive (false);
				TrackManager.Instance.ClearTrack();

				// Puts the camera at this track's row on the map: z = track number ×
				// mapTrackPadding, so track 3 with padding 10 gives z = 30. A negative result
				// falls back to GameState.currentPathButton.
				int inGameTrack = TrackManager.Instance.GetInGameTrackNumber(TrackManager.currentTrackId);
				if (inGameTrack < 0)
				{
					inGameTrack = GameState.currentPathButton;
				}

				GameState.Instance.mainCamera.GetComponent<MainCamera>().MoveTo(new Vector3(0, 0, inGameTrack * GameState.Instance.mapTrackPadding), true);
				Map(true);
			}
			else if(_state == gameState.EditorMenu)
            {
                GameState.Instance.ball.SetActive(false);
                GameState.Instance.floor.gameObject.SetActive(false);
                TrackManager.Instance.ClearTrack();

                EditorMenu(true);
            }
			else if(_state == gameState.Editor)
			{
                Editor(true, true, false);
            }
			else if(_state == gameState.Publish)
            {
                Publish(true);
            }
			else if(_state == gameState.Tournament)
			{
				yield return StartCoroutine(FadeIn());
				GameOver(false);
				GameState.Instance.ball.SetActive(false);
				GameState.Instance.floor.gameObject.SetActive (false);
				TrackManager.Instance.ClearTrack();
				Tournament(true);
				yield return StartCoroutine(FadeOut());
			}
        }
        else if (GameState.currentGameState == gameState.EditorMenu)
        {
            // The editor menu is hidden first, whatever the target state is.
            EditorMenu(false);

            if (_state == gameState.Game)
            {
                Play(true, true);
                // No FadeIn comes before this. FadeOut only removes an overlay if the fade panel
                // is still active from an earlier transition.
                yield return StartCoroutine(FadeOut());
            }
            else if(_state == gameState.Editor)
            {
                Editor(true, true, false);
            }
            else if(_state == gameState.MainMenu)
            {
                MainMenu(true);
            }
			else if (_state == gameState.Map)
			{
				TrackManager.Instance.ClearTrack();
				UIMap.GetComponent<UIMap>().InitPlayerOnMap();
				Map(true);
			}
        }
		else if(GameState.currentGameState == gameState.Editor)
        {
			
            // Pausing keeps the editor panel open underneath. Any other exit quits the editor and
            // saves the track.
            if(_state != gameState.EditorPause)
                Editor(false, false, true);

            if (_state == gameState.EditorPause)
            {
                EditorPause(true);
            }
            else if (_state == gameState.Game)
            {
                Play(true, true);
            }
        }
        else if(GameState.currentGameState == gameState.EditorPause)
        {
            // Resuming the editor passes init false, so the track and camera are not rebuilt.
            EditorPause(false);
            if(_state == gameState.EditorMenu)
            {
                // Going back to the menu quits the editor with save requested.
                Editor(false, false, true);
                EditorMenu(true);                
            }
            else if(_state == gameState.Editor)
            {
                Editor(true, false, false);
            }
        }		
		else if(GameState.currentGameState == gameState.Map)
		{
			if(_state == gameState.MainMenu)
			{
				yield return StartCoroutine(FadeIn());
				Map(false);
				MainMenu(true);
				yield return StartCoroutine(FadeOut());
			}
			else if(_state == gameState.EditorMenu)
            {
				Map(false);
				GameState.Instance.ball.SetActive(false);
                EditorMenu(true);
            }
			else if(_state == gameState.PreGame)
			{
				Map(false);
				PreGame(true);
				// Clears any overlay left by the fade that led into the map-to-play flow. No
				// FadeIn is done here.
				yield return StartCoroutine(FadeOut());
			}
			else if(_state == gameState.Game)
			{
				Map(false);
				Play(true, true);
				yield return StartCoroutine(FadeOut());
			}
            else if(_state == gameState.Settings)
            {
                Settings(true);
            }
            else if(_state == gameState.Shop)
            {
                Shop(true);
            }
            else if(_state == gameState.Costumes)
            {
				yield return StartCoroutine(FadeIn());
				Map(false);
				Costumes(true);
				yield return StartCoroutine(FadeOut());
			}
			else if(_state == gameState.OpenChest)
			{
				yield return StartCoroutine(FadeIn());
				Map(false);			
				OpenChest(true);
				yield return StartCoroutine(FadeOut());
			}
			else if(_state == gameState.ChangePlayerName)
			{
				ChangePlayerName(true);
			}
			else if(_state == gameState.Tournament)
			{
				yield return StartCoroutine(FadeIn());
				Map(false);
				GameState.Instance.ball.SetActive(false);
				Tournament(true);
				yield return StartCoroutine(FadeOut());
			}
		}
        else if(GameState.currentGameState == gameState.Settings)
        {
            Settings(false);
			if(_state == gameState.Map)
            {
                Map(true);
            }
            else if(_state == gameState.MainMenu)
            {
                MainMenu(true);
            }
        }
		else if(GameState.currentGameState == gameState.Shop)
        {
			Shop(false);
			if(_state == gameState.Map)
            {
                Map(true);
            }
            else if(_state == gameState.Costumes)
            {
				Costumes(true);
				// Refreshes the costumes screen's token display after the shop closes.
				UICostumes.GetComponent<UICostumes>().RefreshTokens();
			}
		}
        else if(GameState.currentGameState == gameState.Costumes)
        {
			// Costumes to Shop opens the shop without hiding the costumes panel. Shop to Costumes
			// therefore only re-enters Costumes.
			if(_state == gameState.Map)
            {
				Costumes(false);
				UIMap.GetComponent<UIMap>().InitPlayerOnMap();
				Map(true);

            }
			else if(_state == gameState.Shop)
            {

                Shop(true);
            }
            else if (_state == gameState.MainMenu)
            {
                Costumes(false);
                MainMenu(true);
				StartCoroutine(MainMenuShow());
            }
        }
		else if(GameState.currentGameState == gameState.OpenChest)
		{
			if(_state == gameState.Map)
            {
                OpenChest(false);
                UIMap.GetComponent<UIMap>().InitPlayerOnMap();
                Map(true);
            }
			else if(_state == gameState.Tournament)
			{
				OpenChest(false);
				Tournament(true);
			}
        }		
		else if(GameState.currentGameState == gameState.Paused)
		{
			// For Tournament, Pause(false) is delayed until after FadeIn. FadeIn's tween is
			// time-scale independent, so it runs while Time.timeScale is still 0.
			if(_state != gameState.Tournament)
            	Pause(false);

			// Resumes without restarting the level.
			if(_state == gameState.Game)
				Play(true, false);
			else if(_state == gameState.Map)
            {
				GameState.Instance.floor.gameObject.SetActive (false);
				TrackManager.Instance.ClearTrack();

				int inGameTrack = TrackManager.Instance.GetInGameTrackNumber(TrackManager.currentTrackId);
				if (inGameTrack < 0)
				{
					inGameTrack = GameState.currentPathButton;
				}

				GameState.Instance.mainCamera.GetComponent<MainCamera>().MoveTo(new Vector3(0, 0, inGameTrack * GameState.Instance.mapTrackPadding), true);
				Map(true);
            }
			else if(_state == gameState.Editor)
            {
                Editor(true, true, false);
            }
			else if(_state == gameState.EditorMenu)
			{
				GameState.Instance.ball.SetActive(false);
				GameState.Instance.floor.gameObject.SetActive(false);
				TrackManager.Instance.ClearTrack();

				EditorMenu(true);
			}
            else if(_state == gameState.GameOver)
            {
                GameOver(true);
            }
			else if(_state == gameState.Tournament)
			{
				yield return StartCoroutine(FadeIn());				
				Pause(false);
				GameState.Instance.ball.SetActive(false);
				GameState.Instance.floor.gameObject.SetActive (false);
				TrackManager.Instance.ClearTrack();

				Tournament(true);
				yield return StartCoroutine(FadeOut());
			}
		}
        else if (GameState.currentGameState == gameState.PreGame)
        {
            PreGame(false);
            if (_state == gameState.Game)
                Play(true, false);
        }
        else if (GameState.currentGameState == gameState.ChangePlayerName)
        {
            ChangePlayerName(false);
            if (_state == gameState.Settings)
            {
                Settings(true);
            }
        }
        else if (GameState.currentGameState == gameState.Publish)
        {
            Publish(false);
            if (_state == gameState.GameOver)
                GameOver(true);
            else if (_state == gameState.EditorMenu)
            {
                GameOver(false);
                // Cleared before Editor(false, ...), so the editor's Quit runs, with save set to
                // false.
                GameState.Instance.editorTesting = false;
                Editor(false, false, false);
                EditorMenu(true);
                // After publishing, the editor menu opens filtered to shared levels.
                UIEditorMenu.GetComponent<UIEditorMenu>().SelectFilterShared();
            }
        }
		else if (GameState.currentGameState == gameState.Tournament)
		{
			if(_state == gameState.Map)
			{
				Tournament(false);
				UIMap.GetComponent<UIMap>().InitPlayerOnMap();
				Map(true);
			}			
			else if (_state == gameState.Game)
			{
				Tournament(false);
                Play(true, true);
				yield return StartCoroutine(FadeOut());
			}
			else if(_state == gameState.OpenChest)
			{
				yield return StartCoroutine(FadeIn());
				Tournament(false);
				OpenChest(true);
				yield return StartCoroutine(FadeOut());
			}
		}
		// Every branch ends by waiting one frame before the coroutine completes.
		yield return null;
	}

	/// <summary>
	/// Covers the screen. The fade panel is set fully transparent, activated, and tweened to black
	/// over 0.1 s.
	/// </summary>
	public IEnumerator FadeIn()
	{
		UIFadePanel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		UIFadePanel.SetActive(true);
		// Set before the tween is created, so the fade also runs while Time.timeScale is 0
		// (paused). It is reset afterwards so later tweens use scaled time again.
		DOTween.defaultTimeScaleIndependent = true;
		var fadeTween = UIFadePanel.GetComponent<Image>().DOColor(Color.black, 0.1f).WaitForCompletion();
		yield return fadeTween;
		DOTween.defaultTimeScaleIndependent = false;
		// Forces full black in case the tween stopped short of its end value.
		UIFadePanel.GetComponent<Image>().color = Color.black;
	}

	/// <summary>
	/// Reverses FadeIn and then deactivates the panel. If the panel is not active, it does nothing,
	/// so transitions that never faded in can still call it.
	/// </summary>
	public IEnumerator FadeOut()
	{
		if (UIFadePanel.activeSelf)
		{
			UIFadePanel.GetComponent<Image>().color = Color.black;
			DOTween.defaultTimeScaleIndependent = true;
			var fadeTween = UIFadePanel.GetComponent<Image>().DOColor(new Color(0f, 0f, 0f, 0f), 0.1f).WaitForCompletion();
			yield return fadeTween;
			DOTween.defaultTimeScaleIndependent = false;

			UIFadePanel.SetActive(false);
		}
	}

	/// <summary>
	/// One-button dialogue. Show gets no callback for a yes action.
	/// </summary>
	public void ShowDialogue(string _title, string _message)
	{
		UIDialogue.GetComponent<UIDialogue>().title.text = _title;
		UIDialogue.GetComponent<UIDialogue>().message.text = _message;
		UIDialogue.GetComponent<UIDialogue>().buttonsSingle.SetActive(true);
		UIDialogue.GetComponent<UIDialogue>().buttonsYesNo.SetActive(false);

		UIDialogue.GetComponent<UIDialogue>().Show(null);
	}
	/// <summary>
	/// Two-button dialogue. yesFunction is handed to Show to be run on the yes choice.
	/// </summary>
	public void ShowYesNoDialogue(string _title, string _message, FunctionDelegate yesFunction)
	{
		UIDialogue.GetComponent<UIDialogue>().title.text = _title;
		UIDialogue.GetComponent<UIDialogue>().message.text = _message;
		UIDialogue.GetComponent<UIDialogue>().buttonsSingle.SetActive(false);
		UIDialogue.GetComponent<UIDialogue>().buttonsYesNo.SetActive(true);

		UIDialogue.GetComponent<UIDialogue>().Show(yesFunction);
	}

	/// <summary>
	/// Shows or hides the main menu together with the info panel; the map screen toggles that info
	/// panel too.
	/// </summary>
	public void MainMenu(bool _enabled)
	{
		if (_enabled)
		{
			GameState.Instance.ChangeGameState(gameState.MainMenu);			
            // Passes false only when coming back from Costumes, so that return keeps the camera's
            // current zoom handling.
            GameState.Instance.mainCamera.GetComponent<MainCamera>().InitZoom(GameState.previousGameState != gameState.Costumes);
        
            SoundManager.Instance.SetMusicState(0);
        }
		else
		{
            
		}

        UIMainMenu.SetActive(_enabled);
        UIInfo.SetActive(_enabled);
    }

	/// <summary>
	/// Fades the two menu texts to alpha 0 over 0.4 s. Both tweens have the same duration, so
	/// waiting on one is enough.
	/// </summary>
	IEnumerator MainMenuHide()
	{
		UIMainMenu menu = UIMainMenu.GetComponent<UIMainMenu>();
		float duration = 0.4f;
		var fadeTween = menu.outfitsText.DOColor(new Color(1, 1, 1, 0f), duration);
        menu.editorText.DOColor(new Color(1, 1, 1, 0f), duration);

		yield return fadeTween.WaitForCompletion();
	}
	/// <summary>
	/// Reverse of MainMenuHide: fades both texts back to alpha 1 over 0.4 s.
	/// </summary>
	IEnumerator MainMenuShow()
    {
		UIMainMenu menu = UIMainMenu.GetComponent<UIMainMenu>();
		float duration = 0.4f;
        var fadeTween = menu.outfitsText.DOColor(new Color(1, 1, 1, 1f), duration);
        menu.editorText.DOColor(new Color(1, 1, 1, 1f), duration);

		yield return fadeTween.WaitForCompletion();
	}

	/// <summary>
	/// Closing the editor menu also hides the level info panel opened from it.
	/// </summary>
	public void EditorMenu(bool _enabled)
	{
		if (_enabled)
		{
			GameState.Instance.ChangeGameState(gameState.EditorMenu);
			GameState.Instance.mainCamera.GetComponent<MainCamera>().InitZoom(true);
            SoundManager.Instance.SetMusicState(0);
        }
		else
		{
			UILevelInfo.SetActive(false);
		}

		UIEditorMenu.SetActive(_enabled);
	}

	/// <summary>
	/// With _init true, the editor track is built and the camera is set up using editorTesting
	/// before that flag is cleared. When disabling, the editor's Quit(_saveTrack) runs only if
	/// editorTesting is false.
	/// </summary>
	public void Editor(bool _enabled, bool _init, bool _saveTrack)
    {
        if (_enabled)
        {
            GameState.Instance.ball.SetActive(false);
			GameState.Instance.ChangeGameState(gameState.Editor);

			if (_init)
			{
				UIEditor.GetComponent<UIEditor>().InitEditorTrack();
				GameState.Instance.mainCamera.GetComponent<MainCamera>().Init(GameState.Instance.editorTesting);
			}

			GameState.Instance.editorTesting = false;
            SoundManager.Instance.SetMusicState(2);

			// Clears any fade overlay left from the transition into the editor.
			StartCoroutine(GameState.Instance.gameUI.FadeOut());
		}
		else if (!GameState.Instance.editorTesting)
		{
			UIEditor.GetComponent<UIEditor>().Quit(_saveTrack);
		}

		UIEditor.SetActive(_enabled);
	}

	/// <summary>
	/// Sets the audio mixer's "paused" parameter to 1 or 0 on both open and close. Show handles
	/// displaying the panel; closing deactivates it directly.
	/// </summary>
	public void EditorPause(bool _enabled)
    {
        GameState.Instance.mixController.setParameterValue("paused", _enabled ? 1 : 0);
        if (_enabled)
        {
            GameState.Instance.ChangeGameState(gameState.EditorPause);
            UIEditorPause.GetComponent<UIEditorPause>().Show();
        }
        else
        {
            UIEditorPause.SetActive(false);
        }
    }

    /// <summary>
    /// Show is left to display the rename panel; closing deactivates it directly.
    /// </summary>
    public void ChangePlayerName(bool _enabled)
    {
        if (_enabled)
        {
            UIChangeName.GetComponent<UIChangeName>().Show();
        }
        else
        {
            UIChangeName.SetActive(false);
        }
    }

    public void Publish(bool _enabled)
    {
        if (_enabled)
        {
            GameState.Instance.ChangeGameState(gameState.Publish);
            UIPublish.GetComponent<UIPublish>().Show();
        }
        else
        {
        }

        UIPublish.SetActive(_enabled);
    }

	/// <summary>
	/// _restart true resets the level through GameState.Instance.Reset(true). Resuming from pause
	/// or pre-game passes false.
	/// </summary>
	public void Play(bool _enabled, bool _restart)
	{
		if (_enabled)
		{
            GameState.Instance.ChangeGameState(gameState.Game);
            
            GameState.Instance.mainCamera.GetComponent<MainCamera>().SetCameraAngleY(0f, true);
			if (_restart)
			{
				GameState.Instance.Reset(true);
			}
			SoundManager.Instance.SetMusicState(1);

            // The tutorial overlay shows only on in-game levels whose currentPathButton is 0 or 1;
            // it is hidden otherwise.
            if (TrackManager.currentTrackType == levelType.InGame && GameState.currentPathButton < 2)
            {
                UIGame.GetComponent<UIGame>().UITutorial.SetActive(true);
            }
            else
            {
                UIGame.GetComponent<UIGame>().UITutorial.SetActive(false);
            }
        }

		UIGame.SetActive(_enabled);
	}

	public void PreGame(bool _enabled)
	{
		if (_enabled)
		{
			GameState.Instance.ChangeGameState(gameState.PreGame);
			SoundManager.Instance.SetMusicState(0);
		}
		else
		{
			
		}

		UIPreGame.SetActive(_enabled);
	}

	public void GameOver(bool _enabled)
	{
		if (_enabled)
		{
			GameState.Instance.ChangeGameState(gameState.GameOver);
			SoundManager.Instance.SetMusicState(0);
		}
		else
		{
			
		}

		UIGameOver.SetActive(_enabled);
	}

	/// <summary>
	/// Init runs after the panel is activated, so the map is set up while visible. Closing also
	/// hides the level info panel.
	/// </summary>
	public void Map(bool _enabled)
	{
		if (_enabled)
		{
			GameState.Instance.ChangeGameState(gameState.Map);
			GameState.Instance.mainCamera.GetComponent<MainCamera>().InitZoom(true);
			SoundManager.Instance.SetMusicState(0);
		}
		else
		{
			UILevelInfo.SetActive(false);
		}

		UIMap.SetActive(_enabled);
		UIInfo.SetActive(_enabled);

		if (_enabled)
		{
			UIMap.GetComponent<UIMap>().Init();
		}
	}

    /// <summary>
    /// Show is left to display the settings panel; closing deactivates it directly.
    /// </summary>
    public void Settings(bool _enabled)
    {
        if (_enabled)
        {
            UISettings.GetComponent<UISettings>().Show();
        }
        else
        {
            UISettings.SetActive(false);
        }
    }

    public void Costumes(bool _enabled)
    {
        if (_enabled)
        {
            GameState.Instance.ChangeGameState(gameState.Costumes);
			GameState.Instance.mainCamera.GetComponent<MainCamera>().InitZoom(true);
        }
        else
        {
            
        }

        UICostumes.SetActive(_enabled);
    }

    public void Shop(bool _enabled)
    {
        if(_enabled)
        {
            UIShop.GetComponent<UIShop>().Show();
        }
        else
        {
            UIShop.SetActive(false);
        }
    }

	/// <summary>
	/// Hides the chest info panel if it is open, before the chest opening screen takes over.
	/// </summary>
	public void OpenChest(bool _enabled)
	{
		if (_enabled)
		{
			if (UIChestInfo.activeSelf)
			{
				UIChestInfo.GetComponent<UIChestInfo>().Hide();
			}

			GameState.Instance.ChangeGameState(gameState.OpenChest);
			GameState.Instance.mainCamera.GetComponent<MainCamera>().InitZoom(true);
		}
		else
		{
			
		}

		UIOpenChest.SetActive(_enabled);
	}

	public void Tournament(bool _enabled)
	{
		if (_enabled)
		{
			GameState.Instance.ChangeGameState(gameState.Tournament);
			GameState.Instance.mainCamera.GetComponent<MainCamera>().InitZoom(true);
		}
		else
		{
			
		}

		UITournament.SetActive(_enabled);
	}

	/// <summary>
	/// Time.timeScale 0 freezes gameplay while paused, and 1 restores it. The mixer's "paused"
	/// parameter is kept in step.
	/// </summary>
	public void Pause(bool _enabled)
	{
		GameState.Instance.mixController.setParameterValue("paused", _enabled ? 1 : 0);
        if (_enabled)
        {
			Time.timeScale = 0f;
            GameState.Instance.ChangeGameState(gameState.Paused);
        }
        else
        {            
			Time.timeScale = 1f;
        }

        UIPause.SetActive(_enabled);
    }

	/// <summary>
	/// Plays the aiming sound and restarts the bounce from the stored scale. The shot counter text
	/// is updated after 0.2 s. Disabling only hides the circle.
	/// </summary>
	public void DottedCircleActive(bool _enable)
	{
		if (_enable)
		{
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiAimingReady, transform.position, sfxCategory.UI, sfxPriority.High);

			GameState.Instance.gameUI.dottedCircle.SetActive(true);
			if (dottedCircleBounceCoroutine != null)
			{
				StopCoroutine(dottedCircleBounceCoroutine);
			}
			GameState.Instance.gameUI.dottedCircle.transform.localScale = dottedCircleScale;
			dottedCircleBounceCoroutine = StartCoroutine(GameState.Instance.BounceIn(GameState.Instance.gameUI.dottedCircle, dottedCircleScale, 0.6f));

			StartCoroutine(GameState.Instance.UpdateShotsCountTextDelayed(0.2f));
		}
		else
		{
			GameState.Instance.gameUI.dottedCircle.SetActive(false);
		}
	}

	/// <summary>
	/// _up picks the button-release sound; otherwise the button-press sound plays.
	/// </summary>
	public void PlayButtonSfx(bool _up)
	{
		if (_up)
		{
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiButtonUp, transform.position, sfxCategory.UI, sfxPriority.High);
		}
		else
		{
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiButtonDown, transform.position, sfxCategory.UI, sfxPriority.High);
		}
	}

	/// <summary>
	/// _in picks the whoosh-in sound; otherwise whoosh-out plays.
	/// </summary>
	public void PlayDialogueSfx(bool _in)
	{
		if (_in)
		{
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiWhooshIn, transform.position, sfxCategory.UI, sfxPriority.High);
		}
		else
		{
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiWhooshOut, transform.position, sfxCategory.UI, sfxPriority.High);
		}
	}
}
