namespace PriveLix.VS.Interface
{
    public enum ProjectMembership
    {
        NonMember,
        External,
        Standard,
        Intrinsic
    }
}
