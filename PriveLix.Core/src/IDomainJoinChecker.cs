/*
 * Declares a single query that returns a DomainJoinStatus value.
 */
namespace PriveLix.Core
{
    public interface IDomainJoinChecker
    {
        DomainJoinStatus GetStatus();
    }
}
