namespace PriveLix.VS.Interface
{
    public enum ProjectMembership
    {
        NonMember,
        External,
        Standard,
        Intrinsic,

        // Other names for the same kinds: the order in which a match is preferred, and the
        // host's names for VS's document priorities.
        ExcludedFromProject = NonMember,
        ImplicitlyInProjectWithWildcard = External,
        ImplicitlyInProject = Intrinsic,
        ExplicitlyInProject = Standard,
        Member = Standard,
        Link = External,
        Special = Intrinsic,
        MergeReference = NonMember,
    }
}
