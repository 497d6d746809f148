/*
 * Holds the game screen's tutorial object and shots text.
 */
using UnityEngine;
using TMPro;

public class UIGame : MonoBehaviour
{
	public GameObject UITutorial;
	public TextMeshProUGUI shotsText;
}
