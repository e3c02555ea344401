/*
 * One text line plus the kind of its line end, as stored in Marker.OriginalText. Joining Text and
 * EolText rebuilds the line's characters.
 */
namespace PriveLix.VS.Interface
{
    public class LineData
    {
        public readonly string Text;
        public readonly EolType EolType;

        public LineData( string text, EolType eolType )
        {
            this.Text = text;
            this.EolType = eolType;
        }

        /// <summary>The line end itself; none after the last line (EOF, NONE).</summary>
        public string EolText
        {
            get
            {
                switch (EolType)
                {
                    // Example: Text "abc" with CRLF gives "abc\r\n" once Text and EolText are
                    // joined.
                    case EolType.CRLF: return "\r\n";
                    case EolType.CR: return "\r";
                    case EolType.LF: return "\n";
                    case EolType.UNI_LINESEP: return "\u2028";
                    case EolType.UNI_PARASEP: return "\u2029";
                    // Any value outside the five named ends, including an out-of-range cast, also
                    // yields an empty string rather than an error.
                    default: return string.Empty;
                }
            }
        }

    }
}
