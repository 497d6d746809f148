/*
 * Pre-play dialogue for a track. Show stores the track id and type, fills the name, par and star
 * materials for in-game tracks, and eases the dialogue in. Play passes the stored id to
 * TrackManager.TrackSelected with arguments that depend on the type, and Cancel hides it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UILevelInfo : MonoBehaviour {

    public GameObject dialogue;
    private Vector3 scale;

    public TextMeshProUGUI levelNameText;
    public TextMeshProUGUI parText;

    public GameObject[] stars;
    public Material[] starMaterial;

    private levelType type;
    /// <summary>
    /// -1 means no track has been shown yet, so Play does nothing.
    /// </summary>
    private int trackId = -1;

    void Awake(){
        scale = dialogue.transform.localScale;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// An in-game id with no matching track leaves the dialogue hidden. Downloaded and WIP tracks
    /// open without updating the name, par or stars, so earlier text stays. Any other type opens
    /// nothing.
    /// </summary>
    public void Show(int _levelId, levelType _type){
        this.trackId = _levelId;
        this.type = _type;

        if(type == levelType.InGame){
            TrackManager.Track level = TrackManager.Instance.GetInGameTrackWithId(_levelId);
            if(level != null){
                SetStars(level.goalUnlocked[0], level.goalUnlocked[1], level.goalUnlocked[2]);
                levelNameText.text = level.name;
                parText.text = "Par " + level.par.ToString() + " Course";
                gameObject.SetActive(true);
                // Restores the scale captured in Awake before easing in again.
                dialogue.transform.localScale = scale;
                StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
                GameState.Instance.gameUI.PlayDialogueSfx(true);
            }
        }
        else if(type == levelType.Downloaded || type == levelType.WIP){
            gameObject.SetActive(true);
            dialogue.transform.localScale = scale;
            StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
            GameState.Instance.gameUI.PlayDialogueSfx(true);
        }
    }

    public void Play(){
        if(trackId > -1){
            if(type == levelType.InGame){
                TrackManager.Instance.TrackSelected(trackId);
            }
            else if(type == levelType.Downloaded || type == levelType.WIP){
                TrackManager.Instance.TrackSelected(trackId, true, false, type, false, false);
            }
        }
    }

    public void Cancel(){
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each star uses starMaterial[1] when its flag is true and starMaterial[0] otherwise.
    /// </summary>
    public void SetStars(bool _s1, bool _s2, bool _s3){

        stars[0].GetComponent<MeshRenderer>().material = _s1 ? starMaterial[1] : starMaterial[0];
        stars[1].GetComponent<MeshRenderer>().material = _s2 ? starMaterial[1] : starMaterial[0];
        stars[2].GetComponent<MeshRenderer>().material = _s3 ? starMaterial[1] : starMaterial[0];
    }
}
