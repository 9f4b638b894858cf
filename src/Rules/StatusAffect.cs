/*
 * Actions on a status: resetting or raising duration and cooldown, setting values, events,
 * expiring, removing, copying or moving.
 */
namespace Rules
{
    public enum StatusAffect
    {
		NONE,
		RESET_STATUS_DURATION,
		INC_STATUS_DURATION,
		RESET_STATUS_COOLDOWN,
		INC_STATUS_COOLDOWN,
		SET_STATUS_COOLDOWN,
		STATUS_EVENT,
		EXPIRE_STATUS,
		REMOVE_STATUS,
		SET_STATUS_VALUE,
		INC_STATUS_VALUE,
		COPY_STATUS,
		MOVE_STATUS,
    }
}
