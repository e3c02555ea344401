/*
 * String constants that name text view roles for diff views and embedded peek views.
 */
namespace PriveLix.VS
{
    public static class TextViewRoles
    {
        public const string DiffTextViewRole = "DIFF";
        public const string EmbeddedPeekTextView = "EMBEDDED_PEEK_TEXT_VIEW";
    }
}
