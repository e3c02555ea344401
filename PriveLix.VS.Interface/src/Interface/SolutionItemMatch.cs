/*
 * Immutable result that pairs a hierarchy item with whether it is a link and with its
 * ProjectMembership kind.
 */
namespace PriveLix.VS.Interface
{
    public class SolutionItemMatch
    {

        public readonly IHierarchyItem Item;
        public readonly bool IsLink;
        public readonly ProjectMembership Membership;

        public SolutionItemMatch(IHierarchyItem item, bool isLink, ProjectMembership membership )
        {
            Item = item;
            IsLink = isLink;
            Membership = membership;
        }

    }
}
