/*
 * Base for entity behaviours. Awake reads the object definition from ObjectDescription, finds the
 * EntityController, subscribes the three lifecycle handlers and disables the component, so
 * Update-driven work waits until entityEvent_OnInitialize enables it.
 */
using UnityEngine;
using System.Collections;

public class EntityComponent : MonoBehaviour
{
    protected EntityController m_entityController;
    protected Rules.Object m_objectDefinition;

    public EntityController GetEntityController() { return m_entityController; }
    public virtual void Awake()
    {
        var component = gameObject.GetComponent<ObjectDescription>();
        m_objectDefinition = component.ObjectDefinitionReference;

        m_entityController = gameObject.GetComponent<EntityController>();
        if(m_entityController == null)
        {
            Debug.LogError("<!> [" + gameObject.name + "] - Is missing an EntityController");
        }
        m_entityController.OnInitialize += entityEvent_OnInitialize;
        m_entityController.OnReuse += entityEvent_OnReuse;
        m_entityController.OnRecycle += entityEvent_OnRecycle;

        // Overrides of entityEvent_OnInitialize must call the base to become enabled.
        this.enabled = false;   
    }

    protected virtual void entityEvent_OnInitialize(Hashtable data)
    {
        this.enabled = true;
    }
    protected virtual void entityEvent_OnReuse(Hashtable data) { }
    protected virtual void entityEvent_OnRecycle(Hashtable data) { }
}
