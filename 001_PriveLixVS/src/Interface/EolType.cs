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

    }
}
