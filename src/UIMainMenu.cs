/*
 * Holds the main menu's outfits and editor texts.
 */
using UnityEngine;
using TMPro;

public class UIMainMenu : MonoBehaviour
{
	public TextMeshProUGUI outfitsText;
	public TextMeshProUGUI editorText;
}
