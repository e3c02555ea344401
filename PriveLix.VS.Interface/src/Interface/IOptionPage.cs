/*
 * The three option pages: General, PendingChanges and CodeReview.
 */
namespace PriveLix.VS.Interface
{
    public enum OptionsPageType
    {
        General,

        PendingChanges,

        CodeReview,
    }
}
