/*
 * Builds the message that rejects an ignore pattern containing a slash, naming the pattern.
 */
namespace PriveLix.Core {
    public static class OptionsPrompts {
        public static string IgnoreContainsSlash(string badItem)
        {
	    	return string.Format("Ignore pattern should not contain forward or back slashes. Please correct following item: {0}.", badItem);
        }
    }
}
