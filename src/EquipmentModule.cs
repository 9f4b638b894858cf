using System.Collections.Generic;
using UnityEngine;
using Rules;

/// <summary>
/// The gear a character wears, one piece a slot. Wearing a piece adds the statuses of its wargear
/// to the wearer's rules, so its modifiers count at once; taking it off removes them again. A
/// piece that takes a slot already in use replaces what was there.
/// </summary>
public class EquipmentModule
{
	class EquippedItem
	{
		public Wargear wargear;
		public List<StatusInstance> statuses = new List<StatusInstance>();
	}

	private RulesHandle m_wearer;
	private List<EquippedItem> m_equipped = new List<EquippedItem>();

	public EquipmentModule(RulesHandle wearer)
	{
		m_wearer = wearer;
	}

	/// <summary>
	/// The names of the wargear worn, in the order it was put on.
	/// </summary>
	public string[] GetEquipmentList()
	{
		string[] names = new string[m_equipped.Count];
		for (int i = 0; i < m_equipped.Count; ++i)
		{
			names[i] = m_equipped[i].wargear.name;
		}
		return names;
	}

	public void Equip(string wargearName)
	{
		Wargear wargear = RulesManager.Instance().GetByName<Wargear>(wargearName, true);
		if (wargear == null)
		{
			Debug.LogError("EquipmentModule: no wargear named " + wargearName);
			return;
		}

		for (int i = m_equipped.Count - 1; i >= 0; --i)
		{
			if (m_equipped[i].wargear == wargear || SharesSlot(m_equipped[i].wargear, wargear))
			{
				Unequip(i);
			}
		}

		EquippedItem item = new EquippedItem();
		item.wargear = wargear;
		RulesMixin mixin = m_wearer.RulesMixin;
		foreach (Status status in wargear.statusList)
		{
			item.statuses.Add(mixin.AddStatus(status, m_wearer.gameObject, m_wearer.gameObject));
		}
		m_equipped.Add(item);
	}

	public void Clear()
	{
		for (int i = m_equipped.Count - 1; i >= 0; --i)
		{
			Unequip(i);
		}
	}

	void Unequip(int index)
	{
		RulesMixin mixin = m_wearer.RulesMixin;
		foreach (StatusInstance status in m_equipped[index].statuses)
		{
			mixin.RemoveStatus(status);
		}
		m_equipped.RemoveAt(index);
	}

	static bool SharesSlot(Wargear a, Wargear b)
	{
		foreach (EquipmentSlot slotA in a.slots)
		{
			foreach (EquipmentSlot slotB in b.slots)
			{
				if (slotA.slot == slotB.slot)
				{
					return true;
				}
			}
		}
		return false;
	}
}
