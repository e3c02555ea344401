/*
 * Plain holders for token comparison: TokensHolder wraps a token array with a cursor and its
 * length, and CallbackHolder pairs a comparer with original and changed tokens.
 */
using stds=System.Diagnostics.CodeAnalysis;

namespace ManagedSVN.Internal {
    [stds.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    internal class TokensHolder {
    public int current;
    public int total;
    public object[] strings;
    public TokensHolder(object[] s) {
      current = 0;
      total = s.Length;
      strings = s;
    }
    }
    
    [stds.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
internal class CallbackHolder  {
    public IDiffTokenComparer comparer;
    public TokensHolder original;
    public TokensHolder changed;
  }
}
