/*
 * Drives the end-of-hole screen. SetGameOverReason fills the headline, the strokes and time or
 * carrot texts, and the star goal texts, and picks which panels are visible. SetStars and
 * SetNewlyUnlocked store the star state. Enabling the object arms a flag that Update turns into
 * the Show coroutine on the next frame, unless skipShow is set, so the values Show reads only need
 * to be set before that frame. Show reveals the panels, stars and buttons in timed steps with
 * DOTween. MapButton and Rate then handle the course vote, uploading it through TrackManager and
 * animating the up/down bar before switching the game state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;

public class UIGameOver : MonoBehaviour {

    /// <summary>
    /// Kept so that Show can play the win voice only when the hole was completed.
    /// </summary>
    private gameOverReason reason;

    public TextMeshProUGUI strokesText;
    public GameObject strokesHolder;
    public TextMeshProUGUI timeText;
    public GameObject timeHolder;
    public TextMeshProUGUI carrotsText;
    public GameObject carrotsHolder;

    public TextMeshProUGUI finishedTextWin;
    public TextMeshProUGUI finishedTextFail;
    public GameObject infoHolder;

    /// <summary>
    /// These star arrays are indexed 0 to 2, one entry per star. In starMaterial, entry 0 is the
    /// locked look and entry 1 the unlocked look.
    /// </summary>
    public GameObject[] stars;
    public GameObject[] starUnlocks;
    public TextMeshProUGUI[] starsText;
    public Material[] starMaterial;

    /// <summary>
    /// Per-star halo and particle effects, used by the same index in unlockStar.
    /// </summary>
    public Image[] unlockHalo;
    public ParticleSystem[] particles;

    public GameObject buttonRetry;
    public GameObject buttonMenu;
    public GameObject buttonEdit;
    public GameObject shareInfo;

    /// <summary>
    /// Distance, in text mesh units, that each character drops in TextAnim.
    /// </summary>
    public float falldownLength;
    private TextMeshProUGUI m_TextMeshPro;

    /// <summary>
    /// Set in OnEnable and consumed once by Update, so Show starts as a coroutine on the frame
    /// after enabling.
    /// </summary>
    private bool onEnable = false;

    public GameObject finishedUI;
    public GameObject ratingUI;

    public TextMeshProUGUI ratingText;
    public GameObject buttonUpVote;
    public GameObject buttonDownVote;
    public GameObject buttonRatingMenu;

    public GameObject courseRating;
    public Image upvotesImage;
    public TextMeshProUGUI upvotesText;
    public TextMeshProUGUI downvotesText;

    /// <summary>
    /// starUnlocked holds every star already earned, used for its material. newlyUnlocked holds
    /// only the stars to animate in Show.
    /// </summary>
    private bool[] starUnlocked = new bool[]{ false, false, false };
    private bool[] newlyUnlocked = new bool[]{ false, false, false };

    /// <summary>
    /// Resting scale of a star. The unlock overlay pops from three times this value back down to
    /// it.
    /// </summary>
    private Vector3 starScale = Vector3.one;

    /// <summary>
    /// One-shot: it suppresses Show for the next enable only, because Update clears it either way.
    /// </summary>
    public bool skipShow = false;

    public GameObject shareHolder;
    public RawImage shareImage;

    void Awake(){
        // Assumes stars[0] is assigned. The captured scale stands for all three stars.
        starScale = stars[0].transform.localScale;
    }

    void Update(){
        if(onEnable){
            // Cleared first so that one enable starts Show only once.
            onEnable = false;

            if(!skipShow){
                StartCoroutine(Show());
            }

            skipShow = false;
        }
    }

    /// <summary>
    /// Replaces the finish panel with the rating panel and decides whether to ask for a vote or
    /// leave at once. Example: an in-game course with rating 0 shows the up and down buttons. If
    /// the course has a rating, the rating panel closes and the state becomes Map. Good/bad test
    /// tracks always prompt. Tournament tracks go to the Tournament state, and any other track goes
    /// to EditorMenu.
    /// </summary>
    public void MapButton(){
        finishedUI.SetActive(false);
        ratingUI.SetActive(true);

        if(TrackManager.currentTrackType == levelType.InGame){
            TrackManager.Track level = TrackManager.Instance.GetInGameTrackWithId(TrackManager.currentTrackId);
            // A rating of 0 means no vote yet. Rate stores only nonzero values from -2 to 2, so a
            // rated course is never asked again.
            if(level.rating == 0){
                ratingText.text = "How did you like the course?";
                buttonUpVote.SetActive(true);
                buttonDownVote.SetActive(true);
                buttonRatingMenu.SetActive(false);
            }
            else{
                ratingUI.SetActive(false);

                if(TrackManager.currentTrackType == levelType.InGame){
                    GameState.Instance.gameUI.ChangeState(gameState.Map);
                }
                else if(TrackManager.currentTrackType == levelType.Shared || TrackManager.currentTrackType == levelType.Downloaded || TrackManager.currentTrackType == levelType.WIP){
                    GameState.Instance.gameUI.ChangeState(gameState.EditorMenu);
                }
            }
        }
		else if(TrackManager.Instance.goodBadTrack){
			ratingText.text = "How did you like the course?";
            buttonUpVote.SetActive(true);
            buttonDownVote.SetActive(true);
            buttonRatingMenu.SetActive(false);
            courseRating.SetActive(false);
        }
        else if(TrackManager.Instance.tournamentTrack){
            ratingUI.SetActive(false);

            GameState.Instance.gameUI.ChangeState(gameState.Tournament);
        }
        else{
            ratingUI.SetActive(false);

            GameState.Instance.gameUI.ChangeState(gameState.EditorMenu);
        }
    }

    public void EditButton(){
        GameState.Instance.gameUI.ChangeState(gameState.Editor);
    }

    /// <summary>
    /// Died, OutOfBounds and Other give a fail message with no stars. Completed scores shots minus
    /// par and fills the star goal texts. The track type then decides whether the star panel shows
    /// and how strokes and time are formatted. In Default mode the time field is filled; in any
    /// other mode the carrot count is filled.
    /// </summary>
    public void SetGameOverReason(gameOverReason _reason){
        this.reason = _reason;

        string message = string.Empty;
        bool showStars = false;

        if(_reason == gameOverReason.Died){
            message = "Ouch! That must have hurt!";
        }

        if(_reason == gameOverReason.OutOfBounds){
            message = "Oops! Stay on the course!";
        }

        if(_reason == gameOverReason.Completed){
            // Defaults to 1 when no par is known, as on shared or WIP tracks. In that case 3 shots
            // score 2, which gives DOUBLE BOGEY.
            int currPar = 1;

            if(TrackManager.currentTrackType == levelType.InGame){
                TrackManager.Track level = TrackManager.Instance.GetInGameTrackWithId(TrackManager.currentTrackId);

                if(level != null){
                    currPar = level.par;
                }
            }
            else if(TrackManager.currentTrackType == levelType.Downloaded && TrackManager.Instance.goodBadTrack && TrackManager.Instance.currentGoodBadTrack != null){
                currPar = TrackManager.Instance.currentGoodBadTrack.par;
            }

            // Example: par 4 with 3 shots gives -1, which is BIRDIE. A score of -4 or lower, or 3
            // or higher, falls to GREAT!.
            int score = GameState.Instance.shotsCount - currPar;

            Debug.Log("SetGameOverReason: " + _reason + " shots:" + GameState.Instance.shotsCount + " par:" + currPar + " score:" + score);

            switch (score)
            {
                case -3:
                    message = "ALBATROSS";
                    break;
                case -2:
                    message = "EAGLE";
                    break;
                case -1:
                    message = "BIRDIE";
                    break;
                case 0:
                    message = "PAR";
                    break;
                case 1:
                    message = "BOGEY";
                    break;
                case 2:
                    message = "DOUBLE BOGEY";
                    break;
                default:
                    message = "GREAT!";
                    break;
            }

            // Checked after the switch so it overrides the score word. Example: par 3 with 1 shot
            // would be EAGLE but shows HOLE IN ONE.
            if(GameState.Instance.shotsCount == 1){
                message = "HOLE IN ONE";
            }

            // Star 1 (index 1) is the par goal. Star 2 (index 2) depends on the level mode: time
            // in Default, golden carrots otherwise.
            if(currPar == 1){
                starsText[1].text = "finish in one shot";
            }
            else{
                starsText[1].text = "finish in " + currPar + " or less shots";
            }

            if(TrackManager.Instance.currentTrackData.levelMode == LevelMode.Default){
                starsText[2].text = "finish before time runs out";
            }
            else {
                starsText[2].text = "collect all golden carrots";
            }

            showStars = true;
        }

        if(_reason == gameOverReason.Other){
            message = "Game Over!";
        }

        // Editor and community tracks never show the star panel. Good/bad tracks hide the rating
        // widget and pass it to GetCurrentLevelRating along with the texts and fill image it
        // fills.
        if(TrackManager.currentTrackType == levelType.WIP || TrackManager.currentTrackType == levelType.Shared || TrackManager.currentTrackType == levelType.Downloaded){
            infoHolder.SetActive(false);

            if(TrackManager.Instance.goodBadTrack){
                courseRating.SetActive(false);

                TrackManager.Instance.GetCurrentLevelRating(TrackManager.currentTrackId, TrackManager.currentTrackId, TrackManager.currentTrackType, upvotesText, downvotesText, upvotesImage, courseRating);
            }
            else if(TrackManager.Instance.tournamentTrack){
                courseRating.SetActive(false);
            }
        }
        else{
            // In-game tracks show the star panel only on completion, because showStars is true
            // only for Completed.
            infoHolder.SetActive(showStars);
            courseRating.SetActive(false);

            TrackManager.Instance.GetCurrentLevelRating(TrackManager.currentTrackId, TrackManager.currentTrackId, TrackManager.currentTrackType, upvotesText, downvotesText, upvotesImage, courseRating, true);
        }

        // Only one headline is active. Show scales both, but only the active one is seen.
        finishedTextWin.gameObject.SetActive(showStars);
        finishedTextFail.gameObject.SetActive(!showStars);

        if(showStars){
            finishedTextWin.text = message;
        }
        else{
            finishedTextFail.text = message;
        }

        // Strokes read "shots/par" when a par is known, for example "5/4", and the bare shot count
        // otherwise.
        if(TrackManager.currentTrackType == levelType.InGame){
            TrackManager.Track level = TrackManager.Instance.GetInGameTrackWithId(TrackManager.currentTrackId);
            if(level != null){
                strokesText.text = GameState.Instance.shotsCount + "/" + level.par;
            }
        }
        else if(TrackManager.currentTrackType == levelType.Downloaded && TrackManager.Instance.goodBadTrack){
            if(TrackManager.Instance.currentGoodBadTrack != null){
                strokesText.text = GameState.Instance.shotsCount + "/" + TrackManager.Instance.currentGoodBadTrack.par;
            }
        }
        else{
            strokesText.text = GameState.Instance.shotsCount.ToString();
        }
        
        if(TrackManager.Instance.currentTrackData.levelMode == LevelMode.Default){
            if(TrackManager.currentTrackType == levelType.InGame){
                TrackManager.Track level = TrackManager.Instance.GetInGameTrackWithId(TrackManager.currentTrackId);
                if(level != null){
                    // A positive diff means the player beat the target time. Example: target 30
                    // and total 27.5 give a diff of 2.5 and the text "27.5s (-2.5s)" in green. A
                    // diff of 0 or less uses red with "+".
                    float timeDiff = level.time - GameState.Instance.totalTime;
                    timeText.text = string.Format("{0:F1}s", GameState.Instance.totalTime) + "<size=60%>" + (timeDiff > 0 ? "<color=#6f6>" : "<color=#f57>") + " (<b>" + (timeDiff > 0 ? "-" : "+") + string.Format("{0:F1}s</b>)", Mathf.Abs(timeDiff));
                }
            }
            else if(TrackManager.currentTrackType == levelType.Downloaded && TrackManager.Instance.goodBadTrack){
                if(TrackManager.Instance.currentGoodBadTrack != null){
                    float timeDiff = TrackManager.Instance.currentGoodBadTrack.time - GameState.Instance.totalTime;
                    timeText.text = string.Format("{0:F1}s", GameState.Instance.totalTime) + "<size=60%>" + (timeDiff > 0 ? "<color=#6f6>" : "<color=#f57>") + " (<b>" + (timeDiff > 0 ? "-" : "+") + string.Format("{0:F1}s</b>)", Mathf.Abs(timeDiff));
                }
            }
            else if(TrackManager.Instance.tournamentTrack){
                // A stored time of float.MaxValue means there is no earlier tournament time to
                // compare, so only the raw time is shown. Tournament times use three decimals.
                if(GameState.currentTournamentTime < float.MaxValue){
                    float timeDiff = GameState.currentTournamentTimeDiff;
                    timeText.text = string.Format("{0:F3}s", GameState.Instance.totalTime) + "<size=60%>" + (timeDiff > 0 ? "<color=#6f6>" : "<color=#f57>") + " (<b>" + (timeDiff > 0 ? "-" : "+") + string.Format("{0:F3}s</b>)", Mathf.Abs(timeDiff));
                }
                else{
                    timeText.text = string.Format("{0:F3}s", GameState.Instance.totalTime);
                }
            }
            else{
                timeText.text = string.Format("{0:F1}s", GameState.Instance.totalTime);
            }
        }
        else {
            // Shows picked-up coins against the current count of the "Coin" obstacle piece, for
            // example "3/5".
            carrotsText.text = TrackManager.Instance.GetPickedUpCoinsCount() + "/" + GameState.buildingPieces.GetBuildingPiece("Coin", pieceType.Obstacle).currentCount;
        }
    }

    /// <summary>
    /// Sets each star's material from the earned flags and hides the unlock overlays and halos, so
    /// Show starts from a clean state.
    /// </summary>
    public void SetStars(bool _s1, bool _s2, bool _s3){
        starUnlocked[0] = _s1;
        starUnlocked[1] = _s2;
        starUnlocked[2] = _s3;

        for(int i = 0; i < 3; i++){
            stars[i].GetComponent<MeshRenderer>().material = starUnlocked[i] ? starMaterial[1] : starMaterial[0];

            starUnlocks[i].SetActive(false);
            unlockHalo[i].enabled = false;
        }
    }

    /// <summary>
    /// Read by Show to choose which stars get the unlock animation. It changes nothing visible by
    /// itself.
    /// </summary>
    public void SetNewlyUnlocked(bool _s1, bool _s2, bool _s3){
        newlyUnlocked[0] = _s1;
        newlyUnlocked[1] = _s2;
        newlyUnlocked[2] = _s3;
    }

    /// <summary>
    /// Resets to the finish panel each time the screen opens. A vote left open last time would
    /// otherwise stay visible.
    /// </summary>
    void OnEnable(){
        finishedUI.SetActive(true);
        ratingUI.SetActive(false);

        onEnable = true;
    }

    /// <summary>
    /// All waits compare against Time.unscaledTime, so the sequence runs at the same pace whatever
    /// Time.timeScale is. Everything starts at zero scale and is grown in order: headline, star
    /// panel with newly unlocked stars, stats, then buttons.
    /// </summary>
    IEnumerator Show(){
        strokesHolder.transform.localScale = Vector3.zero;
        timeHolder.transform.localScale = Vector3.zero;
        carrotsHolder.transform.localScale = Vector3.zero;
        finishedTextWin.transform.localScale = Vector3.zero;
        finishedTextFail.transform.localScale = Vector3.zero;

        buttonMenu.transform.localScale = Vector3.zero;
        buttonEdit.transform.localScale = Vector3.zero;
        shareHolder.transform.localScale = Vector3.zero;
        buttonRetry.transform.localScale = Vector3.zero;

        infoHolder.transform.localScale = Vector3.zero;
        shareInfo.transform.localScale = Vector3.zero;

        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiWinBigWordIn, GameState.Instance.ball.transform.position, sfxCategory.Obs, sfxPriority.High);

        float startTime = Time.unscaledTime;

        while(Time.unscaledTime - startTime <= 0.2f){
            yield return null;
        }

        finishedTextWin.transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic, 1f, 0f);

        // Both headlines tween for the same 0.5 s, so waiting on the fail tween alone covers both.
        Tween failTextTween = finishedTextFail.transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic, 1f, 0f);

        yield return failTextTween.WaitForCompletion();

        startTime = Time.unscaledTime;
        while(Time.unscaledTime - startTime <= 0.1f){
            yield return null;
        }

        // Only completed in-game holes activate infoHolder, so on every other path the star steps
        // are skipped.
        if(infoHolder.activeSelf){
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiWinScreenIn, GameState.Instance.ball.transform.position, sfxCategory.Obs, sfxPriority.High);

            startTime = Time.unscaledTime;
            while(Time.unscaledTime - startTime <= 0.2f){
                yield return null;
            }

            Tween animationTween = infoHolder.transform.DOScale(1f, 0.1f).SetEase(Ease.OutCubic, 1f, 0f);

            yield return animationTween.WaitForCompletion();

            startTime = Time.unscaledTime;
            while(Time.unscaledTime - startTime <= 0f){
                yield return null;
            }

            int count = 0;

            // Each newly unlocked star drops from three times its scale with a bounce. The sound
            // gets a "count" value of 1, 2 or 3 in unlock order, and stars are spaced about 0.45 s
            // apart.
            for(int i = 0; i < 3; i++){
                if(newlyUnlocked[i]){
                    count++;

                    starUnlocks[i].transform.localScale = starScale * 3;
                    starUnlocks[i].SetActive(true);

                    starUnlocks[i].transform.DOScale(starScale, 0.4f).SetEase(Ease.OutBounce);

                    SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiWinStar, GameState.Instance.ball.transform.position, sfxCategory.Obs, sfxPriority.High, "count", count);

                    startTime = Time.unscaledTime;
                    while(Time.unscaledTime - startTime <= 0.2f){
                        yield return null;
                    }


                    // Runs as a separate coroutine so the halo and particles keep playing while
                    // the next star starts.
                    StartCoroutine(unlockStar(i));

                    startTime = Time.unscaledTime;
                    while(Time.unscaledTime - startTime <= 0.25f){
                        yield return null;
                    }
                }
            }
        }


        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiWinShotsIn, GameState.Instance.ball.transform.position, sfxCategory.Obs, sfxPriority.High);

        startTime = Time.unscaledTime;
        while(Time.unscaledTime - startTime <= 0.2f){
            yield return null;
        }

        strokesHolder.SetActive(true);

        // This reference is replaced by the time or carrot tween, so the final wait follows that
        // tween, not the strokes tween.
        Tween tween = strokesHolder.transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic, 1f, 0f);

        if(TrackManager.Instance.currentTrackData.levelMode == LevelMode.Default){
            timeHolder.SetActive(true);
            carrotsHolder.SetActive(false);

            tween = timeHolder.transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic, 1f, 0f);
        }
        else{
            carrotsHolder.SetActive(true);
            timeHolder.SetActive(false);

            tween = carrotsHolder.transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic, 1f, 0f);
        }

        // Retry always appears. WIP tracks add the share info and edit buttons. Shared, Downloaded
        // and InGame tracks add the menu button, and InGame also offers the screenshot share when
        // one is ready.
        StartCoroutine(GameState.Instance.BounceIn(buttonRetry, Vector3.one, 0.5f));

        if(TrackManager.currentTrackType == levelType.WIP){
            shareInfo.SetActive(true);
            buttonEdit.SetActive(true);

            StartCoroutine(GameState.Instance.BounceIn(shareInfo, Vector3.one, 0.5f));
            StartCoroutine(GameState.Instance.BounceIn(buttonEdit, Vector3.one, 0.5f));
        }
        else if(TrackManager.currentTrackType == levelType.Shared){
            buttonMenu.SetActive(true);

            StartCoroutine(GameState.Instance.BounceIn(buttonMenu, Vector3.one, 0.5f));
        }
        else if(TrackManager.currentTrackType == levelType.Downloaded){
            buttonMenu.SetActive(true);

            StartCoroutine(GameState.Instance.BounceIn(buttonMenu, Vector3.one, 0.5f));
        }
        else if(TrackManager.currentTrackType == levelType.InGame){
            buttonMenu.SetActive(true);

            StartCoroutine(GameState.Instance.BounceIn(buttonMenu, Vector3.one, 0.5f));

            if(GameState.Instance.screenshotReady){
                shareImage.texture = GameState.Instance.inGamescreenshotRenderTexture;

                shareHolder.SetActive(true);
                StartCoroutine(GameState.Instance.BounceIn(shareHolder, Vector3.one, 0.5f));
            }
        }

        yield return tween.WaitForCompletion();
        

        // Plays last, after the stats have finished growing, and stays attached to the ball.
        if(reason == gameOverReason.Completed){
            SoundManager.Instance.PlayClipAtPointAttached(SoundManager.Instance.voxWin, GameState.Instance.ball.transform, GameState.Instance.ball.GetComponent<Rigidbody>(), sfxCategory.Vox, sfxPriority.Top);
        }
    }

    /// <summary>
    /// The halo is reset to scale 1 and full alpha because its last run ended faded and at scale 2.
    /// It then fades over 0.6 s while growing over 0.75 s, so it is invisible before it is
    /// disabled.
    /// </summary>
    IEnumerator unlockStar(int _id){
        
        
        stars[_id].transform.DOShakePosition(0.2f, 5, 20);
        stars[_id].GetComponent<MeshRenderer>().material = starMaterial[1];

        starUnlocks[_id].SetActive(false);

        unlockHalo[_id].transform.localScale = Vector3.one;
        unlockHalo[_id].color = new Color(unlockHalo[_id].color.r, unlockHalo[_id].color.g, unlockHalo[_id].color.b, 1f);
        unlockHalo[_id].enabled = true;

        particles[_id].Play();

        unlockHalo[_id].DOFade(0, 0.6f).SetEase(Ease.InQuint);
        Tween animationTween = unlockHalo[_id].transform.DOScale(2f, 0.75f).SetEase(Ease.OutQuint);

        yield return animationTween.WaitForCompletion();

        unlockHalo[_id].enabled = false;
    }

    /// <summary>
    /// Replays the end sequence: it shakes the camera, plays the win or lose sound based on which
    /// headline is active, and calls OnEnable so Show runs again on the next Update.
    /// </summary>
    public void DebugButton(){
        GameState.Instance.mainCamera.GetComponent<MainCamera>().Shake(20f, 0.7f, 0.5f);

        if(finishedTextWin.gameObject.activeSelf){
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.obsFinalHole, GameState.Instance.ball.transform.position, sfxCategory.Obs, sfxPriority.Medium);
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiWin, transform.position, sfxCategory.UI, sfxPriority.High);
        }
        else{
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiLose, transform.position, sfxCategory.UI, sfxPriority.High);
        }

        OnEnable();
    }

    /// <summary>
    /// Animates the win headline one character at a time, because the inner loop finishes a
    /// character before moving to the next. Each frame adds the difference between consecutive
    /// eased values times falldownLength. The total downward shift is therefore the last eased
    /// value reached times falldownLength.
    /// </summary>
    IEnumerator TextAnim(float _duration){
        m_TextMeshPro = finishedTextWin;
        m_TextMeshPro.havePropertiesChanged = true; // Need to force the text object to be updated.
        m_TextMeshPro.ForceMeshUpdate();

    

        // Get the information about the text object.
        TMP_TextInfo textInfo = m_TextMeshPro.textInfo;
        int characterCount = textInfo.characterCount;

        // Iterate through each character of the text object.
        for (int i = 0; i < characterCount; i++){
            // Skip characters that are not visible.
            if (!textInfo.characterInfo[i].isVisible)
                continue;

            // Get the index of the vertex data.
            int vertexIndex = textInfo.characterInfo[i].vertexIndex;
            int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;

            // Get the array of vertices for the mesh in which the character is located.
            Vector3[] vertices = textInfo.meshInfo[materialIndex].vertices;

            // Uses scaled Time.time, unlike the unscaled waits in Show.
            var startTime = Time.time;
            var curPos = 0f;
            while (Time.time - startTime <= _duration){
                var newPos = GameState.BounceEaseOut(Time.time - startTime, 0f, 1f, _duration);

                var moveAmount = (curPos - newPos) * falldownLength;

                vertices[vertexIndex + 0].y += moveAmount;
                vertices[vertexIndex + 1].y += moveAmount;
                vertices[vertexIndex + 2].y += moveAmount;
                vertices[vertexIndex + 3].y += moveAmount;

                m_TextMeshPro.UpdateVertexData();

                curPos = newPos;

                yield return null;
            }
        }
    }

    public void GoLiveButton(){
        GameState.Instance.gameUI.ChangeState(gameState.Publish);
    }

    /// <summary>
    /// Only -2, -1, 1 and 2 count as votes. Any other value skips the vote but still runs the state
    /// change below. A good/bad vote records the track as tested, saves, uploads and animates. An
    /// in-game vote is also stored on the track so MapButton will not ask again. For InGame tracks,
    /// ShowRatingCoroutine later changes the state to Map.
    /// </summary>
    public void Rate(int _value){
        if(_value >= -2 && _value <= 2 && _value != 0){
            buttonUpVote.SetActive(false);
            buttonDownVote.SetActive(false);
			if (TrackManager.Instance.goodBadTrack) {

				TrackManager.Instance.testedLevelIds.Add(TrackManager.currentTrackId);
				TrackManager.Instance.SaveGoals();

				TrackManager.Instance.UploadLevelRating(TrackManager.currentTrackId, _value);
				StartCoroutine(ShowRatingCoroutine(_value));
			} else {
				TrackManager.Track level = TrackManager.Instance.GetInGameTrackWithId(TrackManager.currentTrackId);
				if (level != null) {
					level.rating = _value;

					TrackManager.Instance.UploadLevelRating(TrackManager.currentTrackId, _value);

					if (TrackManager.currentTrackType == levelType.InGame) {
						StartCoroutine(ShowRatingCoroutine(_value));
					}
				}
			}
        }

        // Votes on good/bad tracks leave the state change to ShowRatingCoroutine, which goes to
        // Map.
        if(!TrackManager.Instance.goodBadTrack){
            if(TrackManager.Instance.tournamentTrack){
                GameState.Instance.gameUI.ChangeState(gameState.Tournament);
            }
            else if(TrackManager.currentTrackType == levelType.Shared || TrackManager.currentTrackType == levelType.Downloaded || TrackManager.currentTrackType == levelType.WIP){
                GameState.Instance.gameUI.ChangeState(gameState.EditorMenu);
            }
        }
    }

    /// <summary>
    /// Starts the test pack download. Its callback rechecks the map only when the flag passed in is
    /// false and the map UI is active. The vote is added to the local counts and the fill is eased
    /// toward upvotes / (upvotes + downvotes). Example: 3 up and 1 down plus a vote of +1 gives 4/5
    /// = 0.8. A vote of -2 adds 2 downvotes. After a 1 s real-time pause it goes to the map.
    /// </summary>
    IEnumerator ShowRatingCoroutine(int _value){
        TrackManager.Instance.DownloadTestPack(null, delegate (bool _none) {
            if(!_none && GameState.Instance.gameUI.UIMap.activeSelf){
                GameState.Instance.gameUI.UIMap.GetComponent<UIMap>().CheckGoodOrBadLevel();
            }
        });

        courseRating.SetActive(true);

        if(_value > 0){
            TrackManager.Instance.currentUpvotes += _value;
        }
        else{
            TrackManager.Instance.currentDownvotes += Mathf.Abs(_value);
        }

        float originalFill = upvotesImage.fillAmount;
        float targetFill = (float)TrackManager.Instance.currentUpvotes / (TrackManager.Instance.currentUpvotes + TrackManager.Instance.currentDownvotes);

        float startTime = Time.unscaledTime;
        float duration = 0.5f;
        while(Time.unscaledTime - startTime <= duration){
            upvotesImage.fillAmount = Mathf.Lerp(originalFill, targetFill, (Time.unscaledTime - startTime) / duration);

            yield return null;
        }

        // Set again after the loop because the last loop frame stops short of t = 1.
        upvotesImage.fillAmount = (float)TrackManager.Instance.currentUpvotes / (TrackManager.Instance.currentUpvotes + TrackManager.Instance.currentDownvotes);
        upvotesText.text = TrackManager.Instance.currentUpvotes.ToString();
        downvotesText.text = TrackManager.Instance.currentDownvotes.ToString();
        
        yield return new WaitForSecondsRealtime(1f);

        if(TrackManager.Instance.goodBadTrack){
            // Good/bad votes raise the map's showGemAnim flag before the map opens.
            GameState.Instance.gameUI.UIMap.GetComponent<UIMap>().showGemAnim = 1;
        }

        GameState.Instance.gameUI.ChangeState(gameState.Map);
    }

    public void ShareButton(){
        // Shares the image selected by index 0.
        GameState.Instance.ShareImage(0);
    }
}
