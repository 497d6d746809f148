using UnityEngine;

/// <summary>
/// A screen that pops up over the others: Show activates it and eases its dialogue in from the
/// scale it was authored with.
/// </summary>
public class UIPopup : MonoBehaviour
{
	public GameObject dialogue;
	private Vector3 scale;

	void Awake()
	{
		scale = dialogue.transform.localScale;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		dialogue.transform.localScale = scale;
		StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
		GameState.Instance.gameUI.PlayDialogueSfx(true);
	}
}
