/*
 * Shows a dialogue that eases in and, when yes is chosen, runs the callback passed to Show before
 * hiding. Awake records the starting background colour and dialogue scale. okClick only hides the
 * dialogue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public delegate void FunctionDelegate();

public class UIDialogue : MonoBehaviour
{
	public TextMeshProUGUI title;
	public TextMeshProUGUI message;
	public GameObject background;
	public GameObject dialogue;
	public GameObject okButton;
	public GameObject buttonsSingle;
	public GameObject buttonsYesNo;
	
	private Color bgcolor;
	private Vector3 scale;
	
	private FunctionDelegate _yesFunction;

	void Awake()
	{
		bgcolor = background.GetComponent<Image>().color;
		scale = dialogue.transform.localScale;
	}

	public void okClick()
	{
		gameObject.SetActive(false);
	}
	
	public void yesClick()
	{
		if (_yesFunction != null)
			_yesFunction();
		
		gameObject.SetActive(false);
	}
	
	public void Show(FunctionDelegate yesFunction)
	{
		_yesFunction = yesFunction;
		
		gameObject.SetActive(true);

		// Restores the colour and scale recorded in Awake, so every showing starts from the same
		// look before EaseIn runs.
		background.GetComponent<Image>().color = bgcolor;
		dialogue.transform.localScale = scale;
		StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));

		GameState.Instance.gameUI.PlayDialogueSfx(true);
	}
}
