using Microsoft.VisualStudio.VSIP;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;

namespace PriveLix.VS
{
  public class CompoundAction : ICompoundAction
  {
    private readonly nint buffer;
    private bool finished;

    public CompoundAction(nint buffer)
    {
      this.buffer = buffer;
      finished = false;
    }

    public void Close()
    {
      int rc = TextBufferInterop.CloseCompoundAction(buffer);
      NativeMethods.ThrowOnFailure(rc);
      finished = true;
    }

    #region ICompoundAction Members

    public void Dispose()
    {
      if (!finished)
      {
        Close();
        finished = true;
      }
    }

    #endregion
  }
}
