/*
 * Turns each animator input from its text form into a typed value, keyed by the animator variable
 * name. ForceInput stores a value as given, with no conversion.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the animator inputs of a character, set by name from gameplay.
/// </summary>
public class AnimationController : MonoBehaviour
{
	private Dictionary<string, object> m_inputs = new Dictionary<string, object>();

	public void UpdateAnimatorInputs(AnimationVar animationVar)
	{
		switch (animationVar.type)
		{
			case "float":
				// "0.5" gives 0.5f whatever the machine's culture.
				m_inputs[animationVar.varName] = System.Convert.ToSingle(animationVar.value, System.Globalization.CultureInfo.InvariantCulture);
				break;
			case "int":
				m_inputs[animationVar.varName] = System.Convert.ToInt32(animationVar.value);
				break;
			case "bool":
				m_inputs[animationVar.varName] = System.Convert.ToBoolean(animationVar.value);
				break;
			default:
				// Any unknown type keeps the raw text.
				m_inputs[animationVar.varName] = animationVar.value;
				break;
		}
	}

	public void ForceInput<T>(string varName, T value)
	{
		m_inputs[varName] = value;
	}
}
