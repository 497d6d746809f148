/*
 * Popup that asks how a track slot should be played: Show records the slot and eases the dialogue
 * in, and either choice hides it and passes the slot to the editor menu.
 */
using UnityEngine;




public class UILevelType : MonoBehaviour {

    public GameObject dialogue;
    Vector3 scale;

    int trackId;

    void Awake() {
        // Cached once so each Show restores the full scale before easing in.
        scale = dialogue.transform.localScale;
    }

    public void Show(int _trackId)
    {
        trackId = _trackId;
        this.gameObject.SetActive(true);
        dialogue.transform.localScale = scale;

        StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));

        GameState.Instance.gameUI.PlayDialogueSfx(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }


    public void TimeRaceSelected()
    {
        Hide();
        GameState.Instance.gameUI.UIEditorMenu.GetComponent<UIEditorMenu>().TrackSlotSelected(trackId, levelType.WIP, 1, 0);
    }

    public void PickAllSelected()
    {
        Hide();
        // Same call as the time-race choice except for the last argument, 1 instead of 0.
        GameState.Instance.gameUI.UIEditorMenu.GetComponent<UIEditorMenu>().TrackSlotSelected(trackId, levelType.WIP, 1, 1);
    }
}
