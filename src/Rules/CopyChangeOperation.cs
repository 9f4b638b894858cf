/*
 * Operations for changing a value: replace, arithmetic, clear or remove.
 */
namespace Rules
{
    public enum CopyChangeOperation
    {
        REPLACE,
        ADD,
        SUB,
        MUL,
		DIV,
		CLEAR,
		REMOVE
    }
}
