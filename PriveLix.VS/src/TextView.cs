/*
 * Wraps an editor view object so it can travel as an ITextView and come back unchanged through
 * Internal.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS 
{
  public class TextView : ITextView 
  {
    private readonly object internalObject;

    public TextView(object internalObject)
    {
      this.internalObject = internalObject;
    }

    public object Internal
    {
      get { return this.internalObject; }
    }
  }
}
