/*
 * Spell-check modes: always, or only if a language is specified.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using PriveLix.Utils;

namespace PriveLix.TSVN {
    public enum TortoiseSvnSpellCheckMode {
        Always = 0,
        IfLanguageSpecified = 1
    }
}
