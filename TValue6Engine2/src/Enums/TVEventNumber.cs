/*
 * Bounds the event number range, from 1 through 4000 inclusive.
 */
namespace Enums
{
    public enum TVEventNumber
    {
        Min = 1,
        Max = 4000,
    }
}
