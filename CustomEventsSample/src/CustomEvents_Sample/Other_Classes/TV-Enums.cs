namespace Enums
{
    /// <summary>Defines the various types of custom groups</summary>
    class TVCustomGroupType
    {
    }
}
