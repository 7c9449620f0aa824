/*
 * Debug output selectors as bit values 1, 2, 4 and 8 that can be OR'd; ALL is 255.
 */
namespace Enums
{
    public enum enDebugOptions
    {
        DBG_CFM = 1,
        DBG_TVH = 2,
        DBG_CUSTOM_EVENT_TABLE = 4,
        DBG_CUSTOM_EVENT_GROUP = 8,
        ALL = 255
    }
}
