/*
 * Mesh combining choices, from none to grouping by target or source materials.
 */
namespace Rules
{
    public enum CombineMeshMode
    {
        NONE,
        COMPOSITE_NONE,
        BY_TARGET_MATERIAL,
        BY_UNIQUE_SOURCE_MATERIALS,
        BY_SOURCE_MATERIALS					
    }
}
