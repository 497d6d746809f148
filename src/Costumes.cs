using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The costume catalogue, read from Resources/Costumes.txt: one line a costume, "slot|name|
/// description|token category|purchase id|facebook or twitter". "Costume-None" comes first in each
/// slot, free and equipped by default. Which costumes are unlocked and equipped is kept in
/// PlayerPrefs.
/// </summary>
public class Costumes
{
	public class Costume
	{
		public string name;
		public string description;
		public tokenCategory tokenCategory;
		public string iap_id;
		public bool facebook;
		public bool twitter;
		public bool unlocked;
		public bool equipped;
	}

	private List<Costume>[] slots = { new List<Costume>(), new List<Costume>(), new List<Costume>() };

	public Costumes()
	{
		TextAsset catalogue = Resources.Load<TextAsset>("Costumes");
		foreach (string raw in catalogue.text.Split('\n'))
		{
			string[] f = raw.Trim().Split('|');
			if (f.Length < 6)
				continue;
			costumeType type = (costumeType)Enum.Parse(typeof(costumeType), f[0]);
			Costume costume = new Costume();
			costume.name = f[1];
			costume.description = f[2];
			costume.tokenCategory = (tokenCategory)Enum.Parse(typeof(tokenCategory), f[3]);
			costume.iap_id = f[4];
			costume.facebook = f[5] == "facebook";
			costume.twitter = f[5] == "twitter";
			costume.unlocked = costume.name == "Costume-None" || PlayerPrefs.GetInt("costume_unlocked_" + costume.name, 0) == 1;
			costume.equipped = costume.name == PlayerPrefs.GetString("costume_equipped_" + type, "Costume-None");
			slots[(int)type].Add(costume);
		}
	}

	public int GetCostumesCount(costumeType _type)
	{
		return slots[(int)_type].Count;
	}

	public int GetCostumesCount(costumeType _type, tokenCategory _category)
	{
		return slots[(int)_type].FindAll(c => c.tokenCategory == _category).Count;
	}

	public Costume GetCostumeById(costumeType _type, int _index)
	{
		List<Costume> slot = slots[(int)_type];
		return _index >= 0 && _index < slot.Count ? slot[_index] : null;
	}

	/// <summary>
	/// The index-th costume of the slot among those of the token category.
	/// </summary>
	public Costume GetCostumeById(costumeType _type, int _index, tokenCategory _category)
	{
		List<Costume> ofCategory = slots[(int)_type].FindAll(c => c.tokenCategory == _category);
		return _index >= 0 && _index < ofCategory.Count ? ofCategory[_index] : null;
	}

	public Costume GetCostume(string _name, costumeType _type)
	{
		return slots[(int)_type].Find(c => c.name == _name);
	}

	/// <summary>
	/// Equips the costume in its slot and puts its model on the body in place of the slot's last
	/// one; "Costume-None" leaves the slot empty.
	/// </summary>
	public void CostumeSelected(string _name, costumeType _type, GameObject _body, bool _save)
	{
		foreach (Costume costume in slots[(int)_type])
		{
			costume.equipped = costume.name == _name;
		}

		string prefix = _type + ":";
		foreach (Transform child in _body.transform)
		{
			if (child.name.StartsWith(prefix))
				UnityEngine.Object.Destroy(child.gameObject);
		}

		if (_name != "Costume-None")
		{
			GameObject model = UnityEngine.Object.Instantiate(Resources.Load(GameState.charactersPath + _name)) as GameObject;
			model.name = prefix + _name;
			model.SetActive(true);
			model.transform.SetParent(_body.transform, false);
		}

		if (_save)
		{
			SaveCostumes();
		}
	}

	public void EquipCurrentCostume(GameObject _body)
	{
		for (int type = 0; type < slots.Length; type++)
		{
			Costume equipped = slots[type].FindLast(c => c.equipped) ?? slots[type][0];
			CostumeSelected(equipped.name, (costumeType)type, _body, false);
		}
	}

	public void SaveCostumes()
	{
		for (int type = 0; type < slots.Length; type++)
		{
			foreach (Costume costume in slots[type])
			{
				PlayerPrefs.SetInt("costume_unlocked_" + costume.name, costume.unlocked ? 1 : 0);
				if (costume.equipped)
					PlayerPrefs.SetString("costume_equipped_" + (costumeType)type, costume.name);
			}
		}
		PlayerPrefs.Save();
	}
}
