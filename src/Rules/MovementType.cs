/*
 * Movement choices: a Unity character controller or a rigidbody.
 */
namespace Rules
{
    public enum MovementType
    {                       
        CHARACTER_CONTROLLER,
        RIGIDBODY
    }
}
