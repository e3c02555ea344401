using System.Windows.Forms;
using Microsoft.Win32;
using PriveLix.Utils;

namespace PriveLix.TSVN {
    public enum TortoiseSVNSpellCheckMode {
        EnabledAlways = 0,
        EnabledWithProjectLanguage = 1
    }
}
