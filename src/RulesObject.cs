using System;
using UnityEngine;
using Rules;

/// <summary>
/// A class that is intended to hook into Unity callbacks to process and fire Rules events that are attached to the object
/// via an Object Rule within the GameTuning xml.  This only works for RulesHandle-derived objects.  For classes that are
/// not derived from RulesHandle, use a RulesHook object to attach to the behaviours that drive this game.  This object is
/// specifically looking to process events to a RulesHandle derived class.
/// </summary>
public class RulesObject : MonoBehaviour 
{
	public string rulesObjectName;
	private ObjectDesc objectDesc;
	public RulesHandle rulesHandle;
	private bool initialized = false;
	
	public ObjectDesc ObjectDesc
	{
		get { return objectDesc; }
	}
	
	/// <summary>
	/// Initialize this object's members.  It is intended that this gets called within the Awake callback, but there were cases
	/// where this got called before Awake, so this has been refactored out to make sure initialization is managed.  If the
	/// client code expects state in the class to be in order before Awake gets called, then this may cause problems, but so
	/// far it hasn't been an issue.
	/// </summary>
	private void Initialize()
	{
		if(!initialized)
		{
			initialized = true;
			objectDesc = RulesManager.instance.GetByName<ObjectDesc>(rulesObjectName);
			if(rulesHandle == null)
			{
				rulesHandle = GetComponent<RulesHandle>();
			}
		}
	}
	
	public void Awake()
	{
		Initialize();
	}
	
	public void Start()
	{
		FireRulesEvent("start");  // RulesObject::Start
	}
	
	/// <summary>
	/// OnEnable can run before Awake has finished for this object, so it initializes again here.
	/// </summary>
	public void OnEnable()
	{
		Initialize();
		
		FireRulesEvent("enable");
	}
	
	public void OnDisable()
	{
		FireRulesEvent("disable");  // RulesObject::OnDisable
	}
	
	/// <summary>
	/// Fire an event only if the owner has a rule that is tied to the specified event.  Also, this makes sure that the owner's
	/// RulesHandle has been initialized before firing events on it.
	/// </summary>
	/// <param name="eventName">
	/// A <see cref="System.String"/>
	/// </param>
	private void FireRulesEvent(string eventName)
	{
		// Events are dropped silently while the handle is missing or not yet initialized, so the
		// very first enable may fire nothing.
		if(rulesHandle != null && rulesHandle.IsInitialized())
		{
			rulesHandle.FireEventOnRuleList(eventName, objectDesc.ruleList);
		}
	}	
}
