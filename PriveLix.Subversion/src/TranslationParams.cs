using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace PriveLix.Subversion {
  /// <summary>
  /// Read and write actual working copy files in some arbitrary character set and with some particular line-ending style.
  /// </summary>
  /// <param name="Eol">The translated end-of-line.</param>
  /// <param name="Keywords">Keywords to translate.</param>
  /// <param name="TranslationRequired"><see langword="true"/> if there is a need to translate the EOL or keywords</param>
  /// <seealso href="https://svn.apache.org/repos/asf/subversion/trunk/subversion/libsvn_subr/subst.c">Source</seealso>
  /// <seealso href="https://svn.apache.org/repos/asf/subversion/trunk/subversion/include/svn_subst.h">C header</seealso>
  public sealed class TranslationParams {
  
    public TranslationParams(string? eol, Dictionary<string, string>? keywords, bool translationRequired) {
      Eol = eol;
      Keywords = keywords;
      TranslationRequired = translationRequired;
    }

    public string? Eol { get; }

    public Dictionary<string, string>? Keywords { get; }

    public bool TranslationRequired { get; }

    /// <summary>
    /// <see cref="TranslationParams"/> with empty properties and no translation.
    /// </summary>
    public static TranslationParams Empty { get; } = new(null, null, false);
  }
}
