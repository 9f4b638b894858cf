/*
 * Spawns world objects for rule-defined object definitions by cloning one shared template asset
 * and pointing its ObjectDescription at the definition. Reuse builds a new instance through
 * CreateWorldObjectInstance, which files an EntityInstance record under its definition in
 * m_objectInstances, and then adds the GameObject to the active list. Recycle takes the object off
 * the active list and destroys it. The per-definition lists hold records with an availability
 * flag, and the two private lookups search them in insertion order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Rules;


public class EntityObjectManager : Singleton<EntityObjectManager>
{

	#region Constants

	const float COOLDOWN_TIME = 1.0f;

	#endregion

	#region Definitions

	public class EntityInstance
	{
		public float			cooldownTimer;
		public bool				available = true;
		public GameObject		worldObject;
	}



	#endregion

	#region Variables

	/// <summary>
	/// Keyed by definition. Each list gains one record per CreateWorldObjectInstance call, created
	/// on that definition's first call.
	/// </summary>
	Dictionary<Rules.Object, List<EntityInstance>>	m_objectInstances = new Dictionary<Rules.Object, List<EntityInstance>>();
	/// <summary>
	/// Handed out by reference through ActiveObjectInstances, so callers see every Reuse and
	/// Recycle change at once.
	/// </summary>
	List<GameObject> m_activeObjectInstances = new List<GameObject>();

	#endregion

	#region Accessors

	public List<GameObject> ActiveObjectInstances { get { return m_activeObjectInstances; } }

	#endregion

	#region Public Methods

	public void Initialize()
	{
	}

	public void Update()
	{
	}

	/// <summary>
	/// Adds to the active list only after the object exists, so the list never holds an object that
	/// failed to instantiate.
	/// </summary>
	public GameObject Reuse( Rules.Object objectDefinition, Hashtable onReuseData = null )
	{
			GameObject object3D = CreateWorldObjectInstance( objectDefinition ).worldObject;
		m_activeObjectInstances.Add( object3D );
		return object3D;
	}

	/// <summary>
	/// List.Remove on an object not in the list just returns false, so Destroy still runs for
	/// untracked objects.
	/// </summary>
	public void Recycle( GameObject instance )
	{
		m_activeObjectInstances.Remove( instance );
			UnityEngine.Object.Destroy( instance );
	}
				
	#endregion

	#region Object Private Methods

	EntityInstance CreateWorldObjectInstance( Rules.Object objectDefinition )
	{
		EntityInstance		object3DInstance = null;

		// Creates the list the first time a definition is seen, so the indexer add at the end
		// cannot throw KeyNotFoundException.
		if( ! m_objectInstances.ContainsKey( objectDefinition ) )
		{
			m_objectInstances.Add( objectDefinition, new List<EntityInstance>() );
		}

		// Every definition clones the same template. Only the name and the ObjectDescription
		// reference set below make the copy specific to its definition.
		GameObject objectTemplate = Singleton<AssetManager>.Instance.GetAsset( "ObjectTemplate", string.Empty ) as GameObject;
				
			GameObject newObject = UnityEngine.Object.Instantiate( objectTemplate, Vector3.zero, Quaternion.identity ) as GameObject;

			newObject.name = objectDefinition.name;
		// Precondition: the template carries an ObjectDescription. GetComponent returns null
		// otherwise, and the assignment on the next line would throw.
		ObjectDescription objectDescription = newObject.GetComponent<ObjectDescription>();
		objectDescription.ObjectDefinitionReference = objectDefinition;
			object3DInstance = new EntityInstance();
			object3DInstance.available = true;
			object3DInstance.worldObject = newObject;
				
			m_objectInstances[ objectDefinition ].Add( object3DInstance );

		return object3DInstance;
	}

	/// <summary>
	/// Returns the first record whose available flag is set. Returns null when the definition is
	/// unknown or no record in its list is available.
	/// </summary>
	EntityInstance GetAvailableWorldObjectInstance( Rules.Object objectDefinition )
	{
		EntityInstance object3DInstance = null;

		if( m_objectInstances.ContainsKey( objectDefinition ) )
		{
			List<EntityInstance> otherObjectInstances = m_objectInstances[ objectDefinition ];

			foreach( EntityInstance otherObject3DInstance in otherObjectInstances )
			{
				if( otherObject3DInstance.available )
				{
					object3DInstance = otherObject3DInstance;
					break;
				}
			}
		}

		return object3DInstance;
	}

	/// <summary>
	/// Matches the record by GameObject reference within that definition's list only. Returns null
	/// when either the definition or the object is not found.
	/// </summary>
	EntityInstance GetWorldObjectInstance( Rules.Object objectDefinition, GameObject instance )
	{
		EntityInstance object3DInstance = null;
		
		if( m_objectInstances.ContainsKey( objectDefinition ) )
		{
			List<EntityInstance> otherObjectInstances = m_objectInstances[ objectDefinition ];
			
			foreach( EntityInstance otherObject3DInstance in otherObjectInstances )
			{
				if( otherObject3DInstance.worldObject == instance )
				{
					object3DInstance = otherObject3DInstance;
					break;
				}
			}
		}
		
		return object3DInstance;
	}

	#endregion
}
