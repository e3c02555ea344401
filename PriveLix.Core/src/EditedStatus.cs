/*
 * Three-valued edited state, with Unknown as the default zero value.
 */
namespace PriveLix.Core
{
    public enum EditedStatus
    {
        Unknown,
        Edited,
        NotEdited,
    }
}
