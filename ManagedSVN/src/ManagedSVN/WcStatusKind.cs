/*
 * Working-copy status kinds with explicit values 1 to 14, declared from highest to lowest. No
 * member is 0, so default(WcStatusKind), or an unassigned field of this type, matches no named
 * member.
 */
namespace ManagedSVN
{
    public enum WcStatusKind
    {
                                Incomplete  = 14,
                                External    = 13,
                                Obstructed  = 12,
                                Ignored     = 11,
                                Conflicted  = 10,
                                Merged      = 9,
                                Modified    = 8,
                                Replaced    = 7,
                                Deleted     = 6,
                                Missing     = 5,
                                Added       = 4,
                                Normal      = 3,
                                Unversioned = 2,
                                None        = 1,
                                
    }
}
