/*
 * Collection change modes for a copy: append or replace.
 */
namespace Rules
{
    public enum CopyChangeCollectionOperation
    {
        APPEND,
        REPLACE
    }
}
