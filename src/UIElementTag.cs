using System.Collections.Generic;
using UnityEngine;


//! Behaviour with the sole purpose of adding object to a static Dictionary
//! For easy find, without using traditional GameObject.GetComponent approach
public class UIElementTag : MonoBehaviour
{
	/// <summary>
	/// A static registry shared by every instance and every scene. Each element is listed under its
	/// object name and under each non-empty tag.
	/// </summary>
	public static Dictionary<string, List<UIElementTag> > ExistingTags = new Dictionary<string, List<UIElementTag>>();
	public string[] tags = new string[0];
	public bool automaticallyDeactivateOnAwake = false;
	
	// utility value: if a screen utilizes only radio buttons, the utility element can describe which button
	// should be active when the screen shows up
	public float utilityValue = 0.0f; 
	
	// name under which this element was last registered
	private string _registeredName;
	
	public void Awake()
	{	
		_Add();
		if(automaticallyDeactivateOnAwake)
		{
			// Registration happens before deactivation, so hidden elements can still be found.
			this.gameObject.SetActive(false);
		}
	}
	
	public void OnDestroy()
	{
		_Remove();
	}
	
	//! searches for a particular ID in the tag dictionary
	public static List<UIElementTag> GetElements(string ID)
	{
		// Returns null for an unknown ID. A known ID can return an empty list once all its
		// elements are gone.
		if( ExistingTags.ContainsKey(ID))
		{
			return ExistingTags[ID];
		}	
		return null;
	}
	
	//! forces the re-registering of the behavior for a given object
	//! useful for when we need to rename elements dynamically
	public void Refresh()
	{
		_Remove();
		_Add();
	}
	
	#region __PRIVATE__
	
	//! Registers tags in the static dictionary (used by the module manager)
	private void _Add()
	{	
		// these is a way to force all instances
		// of a UIElementTag class to be tagged as well
		_registeredName = this.gameObject.name;
		if(!ExistingTags.ContainsKey(this.gameObject.name))
		{
			// Adding twice, for example through Refresh without a matching remove, lists the
			// element twice.
			ExistingTags.Add(this.gameObject.name, new List<UIElementTag>());
		}
		ExistingTags[this.gameObject.name].Add(this);
		if(tags.Length > 0)
		{
			foreach(string tag in tags)
			{
				if(!string.IsNullOrEmpty(tag))
				{
					if(!ExistingTags.ContainsKey(tag))
					{
						ExistingTags.Add(tag, new List<UIElementTag>());
					}
					ExistingTags[tag].Add(this);
				}
			}
		}
	}
	
	//! un-registers these elements with the manager
	private void _Remove()
	{
		string registeredName = _registeredName ?? this.gameObject.name;
		if(ExistingTags.ContainsKey(registeredName))
		{
			ExistingTags[registeredName].Remove(this);
		}
		
		if(tags.Length > 0)
		{
			foreach(string tag in tags)
			{
				if(!string.IsNullOrEmpty(tag))
				{
					if(ExistingTags.ContainsKey(tag))
					{
						ExistingTags[tag].Remove(this);
					}
				}
			}
		}
	}
	
	#endregion
}
