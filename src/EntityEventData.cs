/*
 * String keys for the Hashtable payloads sent with entity events; CharacterManager reads the
 * equipment-list key when equipment loads.
 */
using UnityEngine;

public class EntityEventData
{
    public static string ENTITY_DATA_TARGET = "TARGET";
    public static string ENTITY_DATA_ANGLE = "ANGLE";
    public static string ENTITY_DATA_KILLER = "KILLER";
    public static string ENTITY_DATA_ATTACKER = "ATTACKER";
    public static string ENTITY_DATA_COLLISION_MESSAGE = "COLLISION_MESSAGE";
    public static string ENTITY_DATA_CREATOR = "CREATOR";

    public const string ENTITY_DATA_EQUIPMENT_LIST = "EQUIPMENT_LIST";
}
