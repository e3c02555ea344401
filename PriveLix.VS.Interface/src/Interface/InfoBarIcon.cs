/*
 * Info bar icon kinds; the Status names alias the same numeric values rather than adding kinds.
 */
namespace PriveLix.VS.Interface
{
    public enum InfoBarIcon
    {
        None    = 0,
        Info    = 1,
        Warning = 2,
        Error   = 3,

        StatusInformation = Info,
        StatusWarning     = Warning,
        StatusError       = Error,
    }
}
