/*
 * Ends a batch of text changes as a single unit, in one of two forms. The native form closes a
 * compound action on a buffer handle through TextBufferInterop. The editor form applies an
 * ITextEdit and commits its undo transaction. Dispose calls Close unless it has already run, so a
 * using block ends the action.
 */
using Microsoft.VisualStudio.VSIP;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;

namespace PriveLix.VS
{
  public class CompoundAction : ICompoundAction
  {
    private readonly nint buffer;
    /// <summary>
    /// Set by Close so that Dispose does not close the action a second time.
    /// </summary>
    private bool finished;
    private readonly Microsoft.VisualStudio.Text.ITextEdit edit;
    private readonly Microsoft.VisualStudio.Text.Operations.ITextUndoTransaction undoTransaction;

    public CompoundAction(nint buffer)
    {
      this.buffer = buffer;
      finished = false;
    }

    /// <summary>
    /// The editor form: the edit is applied and its undo transaction completed on Close.
    /// </summary>
    public CompoundAction(Microsoft.VisualStudio.Text.ITextEdit edit, Microsoft.VisualStudio.Text.Operations.ITextUndoTransaction undoTransaction)
    {
      this.edit = edit;
      this.undoTransaction = undoTransaction;
    }

    public void Close()
    {
      // Only the editor constructor sets edit, so a non-null edit selects the editor form and a
      // null one selects the native buffer handle.
      if (edit != null)
      {
        // The edit is applied while the undo transaction is still open, so its changes are
        // recorded before the transaction is completed and disposed.
        edit.Apply();
        undoTransaction.Complete();
        undoTransaction.Dispose();
        finished = true;
        return;
      }
      int rc = TextBufferInterop.CloseCompoundAction(buffer);
      // A failing return code is turned into an exception here, so finished stays false in that
      // case.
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
