using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's gear. Equipping works on the character's rules at once; rebuilding the model is
/// left to GameLogicFunctions.EquipPlayerObjectFromWargearManager. The current gear can be cached
/// while another piece is tried on, then restored.
/// </summary>
public class WargearManager : MonoBehaviour
{
	private EquipmentModule m_equipmentModule;
	private string[] m_cachedWargear;

	public EquipmentModule EquipmentModule
	{
		get
		{
			if (m_equipmentModule == null)
			{
				m_equipmentModule = new EquipmentModule(GetComponent<RulesHandle>());
			}
			return m_equipmentModule;
		}
	}

	public void ClearEquipment()
	{
		EquipmentModule.Clear();
	}

	public void EquipWargear(string wargearName)
	{
		EquipmentModule.Equip(wargearName);
	}

	public void EquipWargear(List<string> wargearNames)
	{
		foreach (string wargearName in wargearNames)
		{
			EquipmentModule.Equip(wargearName);
		}
	}

	public void EquipWargear(string[] wargearNames)
	{
		EquipWargear(new List<string>(wargearNames));
	}

	public void CacheCurrentWargear()
	{
		m_cachedWargear = EquipmentModule.GetEquipmentList();
	}

	public void RestoreCachedWargear()
	{
		if (m_cachedWargear == null)
		{
			return;
		}

		EquipmentModule.Clear();
		EquipWargear(m_cachedWargear);
		m_cachedWargear = null;
	}
}
