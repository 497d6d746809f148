/*
 * Shows the gem count, experience level and level progress from GameState. Start fills these once,
 * and other code must call Refresh after the values change.
 */
using UnityEngine;
using TMPro;

public class UIInfo : MonoBehaviour {
    public TextMeshProUGUI coinsText;

    public TextMeshProUGUI gemsText;

    public TextMeshProUGUI levelText;

    public TextMeshProUGUI levelProgressText;

    public GameObject gemImage;

    // Use this for initialization
    void Start () {
        Refresh();
    }
	
	// Update is called once per frame
	void Update () {

    }

    /// <summary>
    /// Level and progress are both derived by GameState from the same expCount.
    /// </summary>
    public void Refresh(){
        gemsText.text = GameState.gemsCount.ToString();
        levelText.text = GameState.Instance.GetExpLevel(GameState.expCount).ToString();
        levelProgressText.text = GameState.Instance.GetExpProgress(GameState.expCount);
    }

    public void GemsButton(){
        GameState.Instance.gameUI.ChangeState(gameState.Shop);
    }
}
