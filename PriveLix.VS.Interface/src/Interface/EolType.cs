namespace PriveLix.VS.Interface
{
    public enum EolType
    {
        CRLF,
        CR,
        LF,

        // Unicode
        UNI_LINESEP,
        UNI_PARASEP,

        // Both
        EOF,
        NONE,

        // Other names the callers use for the same line ends.
        CrLf = CRLF,
        Cr = CR,
        Lf = LF,
        LineSeparator = UNI_LINESEP,
        ParagraphSeparator = UNI_PARASEP,
        Eof = EOF,
        None = NONE,
    }
}
