/*
 * Presents a key for people and reads it back: FormatKey splits the key into dash-separated groups
 * of five characters, ParseKey drops everything but letters and digits and lowercases the rest.
 */
using System.Text;

namespace Controller.Licensing
{
    public static class KeyStringFormatter
    {
        private const int GroupLength = 5;

        public static string FormatKey(string key)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < key.Length; i++)
            {
                if (i > 0 && i % GroupLength == 0)
                    result.Append('-');
                result.Append(key[i]);
            }
            return result.ToString();
        }

        public static string ParseKey(string key)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in key ?? string.Empty)
            {
                if (char.IsLetterOrDigit(c))
                    result.Append(char.ToLowerInvariant(c));
            }
            return result.ToString();
        }
    }
}
