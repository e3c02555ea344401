/*
 * Three-valued domain join state with explicit values zero through two.
 */
namespace PriveLix.Core
{
    public enum DomainJoinStatus
    {
        Joined = 0,
        Unjoined = 1,
        Unknown = 2
    }
}
