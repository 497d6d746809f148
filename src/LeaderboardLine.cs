/*
 * Fills one leaderboard row with preformatted text, a marker for the current player and an
 * optional chest icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardLine : MonoBehaviour 
{
	public TextMeshProUGUI positionText;
	public TextMeshProUGUI nameText;
	public TextMeshProUGUI shotsText;
	public TextMeshProUGUI timeText;
	public Image currentPlayerImage;
	public Image icon;
	public Sprite[] chestIcons;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	/// <summary>
	/// A negative _reward hides the icon. Otherwise _reward indexes chestIcons, so it must be below
	/// that array's length; for example, 0 shows the first chest sprite.
	/// </summary>
	public void SetInfo(string _position, string _name, string _shots, string _time, bool _currentPlayer, int _reward)
	{
		positionText.text = _position;
		nameText.text = _name;
		shotsText.text = _shots;
		timeText.text = _time;
		currentPlayerImage.enabled = _currentPlayer;

		if (_reward >= 0)
		{
			icon.sprite = chestIcons[_reward];
		}
		else
		{
			icon.enabled = false;
		}
	}
}
