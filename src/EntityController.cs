/*
 * Gives a GameObject a set of named event hooks, each a delegate that takes a Hashtable of event
 * data, and one entry point, OnEvent, that fires one of them. Every hook starts as an empty
 * anonymous method, so firing a hook that has no subscribers does nothing instead of throwing.
 * When the debug settings name this object's character, OnEvent also logs the frame number, the
 * object name and the handler method before it invokes the hook.
 */
using UnityEngine;
using System.Collections;

public class EntityController : MonoBehaviour
{
	public delegate void EntityEventHandler(Hashtable data);

    /// <summary>
    /// Returns null both when obj is null and when obj has no EntityController component.
    /// </summary>
    static EntityController GetEntityController(GameObject obj)
    {
        EntityController controller = null;

        if (obj != null)
        {
            controller = obj.GetComponent<EntityController>();
        }

        return controller;
    }

    /// <summary>
    /// These are public fields, so assigning with = replaces all earlier handlers, including the
    /// empty default, while += adds one more. Setting a field to null makes OnEvent throw when that
    /// hook is fired.
    /// </summary>
    public EntityEventHandler OnInitialize = delegate { };
    public EntityEventHandler OnReuse = delegate { };
    public EntityEventHandler OnRecycle = delegate { };
    public EntityEventHandler OnDeath = delegate { };
    public EntityEventHandler OnTakeDamage = delegate { };
    public EntityEventHandler OnHeal = delegate { };
    public EntityEventHandler OnHover = delegate { };
    public EntityEventHandler OnLanding = delegate { };
    public EntityEventHandler OnJumpFall = delegate { };
    public EntityEventHandler OnFalling = delegate { };
    public EntityEventHandler OnGrounded = delegate { };
    public EntityEventHandler OnHitCeiling = delegate { };
    public EntityEventHandler OnMeleeAttack = delegate { };
    public EntityEventHandler OnBlock = delegate { };
    public EntityEventHandler OnBackAttack = delegate { };
    public EntityEventHandler OnRangedAttack = delegate { };
    public EntityEventHandler OnRangedSecondaryAttack = delegate { };
    public EntityEventHandler OnWeaponCharge = delegate { };
    public EntityEventHandler OnWeaponChargeClear = delegate { };
    public EntityEventHandler OnRangedSelectedAttack = delegate { };
    public EntityEventHandler OnMoveDown = delegate { };
    public EntityEventHandler OnMoveUp = delegate { };
    public EntityEventHandler OnTapForStart = delegate { };
    public EntityEventHandler OnTapForAction = delegate { };
    public EntityEventHandler OnTapForActionLeft = delegate { };
    public EntityEventHandler OnTapForActionRight = delegate { };
    public EntityEventHandler OnReleaseForAction = delegate { };
    public EntityEventHandler OnStartLevel = delegate { };
    public EntityEventHandler OnChangeSceneNode = delegate { };
    public EntityEventHandler OnEquipmentLoad = delegate { };
    public EntityEventHandler OnEnterCollision = delegate { };
    public EntityEventHandler OnStayCollision = delegate { };
    public EntityEventHandler OnExitCollision = delegate { };
    public EntityEventHandler OnLevelUp = delegate { };
    public EntityEventHandler OnExpEarned = delegate { };
    public EntityEventHandler OnPlayerSpawned = delegate { };

    protected void LogError (string text)
    {
		Debug.LogError("<!> [" + gameObject.name + "] - " + text);
    }

    public void OnEvent(EntityEventHandler eventName, Hashtable param)
    {
        // Compares against gameObject.name exactly, so only objects whose name matches the
        // configured string are traced.
        if (GameManager.Instance.Debug.debugEventsOfCharacter != null && GameManager.Instance.Debug.debugEventsOfCharacter.Equals(gameObject.name))
        {

            // Reads the delegate's Method through reflection. The logged name is that of a handler
            // method, not of the hook field passed in, because the delegate carries no field name.
            System.Reflection.PropertyInfo pInfo = eventName.GetType().GetProperty("Method");

            System.Reflection.MethodInfo methodInfo =
                pInfo.GetValue(eventName, null) as System.Reflection.MethodInfo;

            Debug.Log(Time.frameCount + " : " + gameObject.name +  " : " + methodInfo.Name);
        }

        eventName(param);
    }
}
