/*
 * One costume's button: its catalogue data, a lock icon shown only while locked, and a token badge
 * whose sprite is tokenSprites at the category's index.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostumeButton : MonoBehaviour
{
	public costumeType costumeType;
	public string costumeName;
	public string costumeDescription;
	public bool facebook;
	public bool twitter;
	public bool unlocked;

	public GameObject lockIcon;
	public Image tokenImage;
	public Sprite[] tokenSprites;

	public void SetUnlocked(bool _unlocked)
	{
		unlocked = _unlocked;
		lockIcon.SetActive(!_unlocked);
	}

	/// <summary>
	/// The badge of the costume's token category; -1 hides it.
	/// </summary>
	public void SetToken(int _category)
	{
		tokenImage.enabled = _category >= 0;
		if (_category >= 0)
		{
			tokenImage.sprite = tokenSprites[_category];
		}
	}
}
