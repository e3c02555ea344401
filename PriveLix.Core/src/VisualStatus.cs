/*
 * Declares five status levels, from Ignored to Red, numbered 0 to 4.
 */
namespace PriveLix.Core
{
    public enum VisualStatus
    {
        Ignored = 0,
        Unknown = 1,
        Green = 2,
        Yellow = 3,
        Red = 4,
    }
}
