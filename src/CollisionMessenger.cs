/*
 * Forwards Unity trigger enter, stay and exit events from this object's collider as
 * CollisionMessageData packets, and skips contacts with other trigger colliders. Each event goes
 * first to an EntityController on the same object, wrapped in a Hashtable. It then goes by
 * SendMessage to an optional receiver object.
 */
using System.Collections;
using UnityEngine;

public class CollisionMessenger : MonoBehaviour
{
    /// <summary>
    /// Optional object that gets a CollisionMessage call for every forwarded event. Null turns that
    /// path off.
    /// </summary>
    public GameObject m_messageReceiver = null;

    private EntityController m_entityController;

    /// <summary>
    /// Packet passed to both targets. message holds OnCollisionEnter, OnCollisionStay or
    /// OnCollisionExit, even though a trigger callback produced it.
    /// </summary>
    public class CollisionMessageData
    {
        public GameObject collider = null;
        public GameObject messenger = null;
        public string message;
        public Vector3 collisionPoint;
    }

    public void Start()
    {
        // Cached once. When the object has no EntityController, the entity path is skipped and
        // only the receiver is told.
        m_entityController = GetComponent<EntityController>();
    }

    public void OnTriggerEnter(Collider collider)
    {
      
        // Trigger-on-trigger overlaps are ignored, so only solid colliders produce messages.
        if (collider.isTrigger)
        {
            return;
        }
        CollisionMessageData data = new CollisionMessageData();
        data.messenger = this.gameObject;
        data.message = "OnCollisionEnter";
        data.collider = collider.gameObject;
        if(m_entityController != null)
        {
            // The controller takes a Hashtable, so the packet travels under the collision-message
            // key.
            Hashtable entityEventData = new Hashtable();
            entityEventData[EntityEventData.ENTITY_DATA_COLLISION_MESSAGE] = data;
            m_entityController.OnEnterCollision(entityEventData);
        }
        // DontRequireReceiver stops Unity from logging an error when the receiver has no
        // CollisionMessage method.
        if (m_messageReceiver != null)
            m_messageReceiver.SendMessage("CollisionMessage", data, SendMessageOptions.DontRequireReceiver);
    }


    /// <summary>
    /// Unity calls this every physics step while the overlap lasts, so a packet and a Hashtable are
    /// allocated each step.
    /// </summary>
    public void OnTriggerStay(Collider collider)
    {
     
        if (collider.isTrigger)
        {
            return;
        }
        CollisionMessageData data = new CollisionMessageData();
        data.messenger = this.gameObject;
        data.message = "OnCollisionStay";
        data.collider = collider.gameObject;
        if(m_entityController != null)
        {

            Hashtable entityEventData = new Hashtable();
            entityEventData[EntityEventData.ENTITY_DATA_COLLISION_MESSAGE] = data;
            m_entityController.OnStayCollision(entityEventData);
        }
        if (m_messageReceiver != null)
            m_messageReceiver.SendMessage("CollisionMessage", data, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Same flow as enter, routed to OnExitCollision.
    /// </summary>
    public void OnTriggerExit(Collider collider)
    {
       
        if (collider.isTrigger)
        {
            return;
        }
        CollisionMessageData data = new CollisionMessageData();
        data.messenger = this.gameObject;
        data.message = "OnCollisionExit";
        data.collider = collider.gameObject;
        if (m_entityController != null)
        {
            Hashtable entityEventData = new Hashtable();
            entityEventData[EntityEventData.ENTITY_DATA_COLLISION_MESSAGE] = data;
            m_entityController.OnExitCollision(entityEventData);
        }
        if (m_messageReceiver != null)
            m_messageReceiver.SendMessage("CollisionMessage", data, SendMessageOptions.DontRequireReceiver);
    }

}
