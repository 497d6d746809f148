/*
 * Shows a dialogue for changing the player's name and starts the rename through GameState. Show
 * restores the background colour and dialogue scale captured in Awake before easing in, so every
 * opening starts from the same look.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIChangeName : MonoBehaviour 
{
	public GameObject background;
	public GameObject dialogue;
	
	public TextMeshProUGUI currentNameText;

	private Color bgcolor;
	private Vector3 scale;

    public TMP_InputField nameField;

    void Awake() 
    {
        bgcolor = background.GetComponent<Image>().color;
		scale = dialogue.transform.localScale;
	}
	
	public void Show() 
    {
        // A stored name of "None" means no name is set yet, so the player is prompted instead.
        if(GameState.Instance.playerName.Equals("None"))
        {
            currentNameText.text = "What's your name?";
        }
        else
        {
            currentNameText.text = "Current name: " + GameState.Instance.playerName;
        }

		this.gameObject.SetActive(true);
		
		this.background.GetComponent<Image>().color = bgcolor;
		this.dialogue.transform.localScale = scale;
		StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
		
		GameState.Instance.gameUI.PlayDialogueSfx(true);
	}

    public void Hide() 
    {
        // Closing sets the mixer's paused parameter back to 0.
        GameState.Instance.mixController.setParameterValue("paused", 0);

        this.gameObject.SetActive(false);
    }

    public void NameInputOnSelected(string _text)
    {
        // Selecting the field clears it so the player types a fresh name.
        nameField.text = string.Empty;
    }

    public void Change()
    {
        string newName = nameField.text;
        StartCoroutine(GameState.Instance.ChangePlayerNameCoroutine(newName, true));
    }

    public void NameChanged()
    {
        currentNameText.text = "Current name: " + GameState.Instance.playerName;

        GameState.Instance.gameUI.ShowDialogue("Name Changed!", "Your new name is " + GameState.Instance.playerName);
        Hide();
    }

}
