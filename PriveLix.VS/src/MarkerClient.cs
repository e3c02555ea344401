using Interface = PriveLix.VS.Interface;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace PriveLix.VS
{
  internal class MarkerClient : IVsTextMarkerClient
  {
    private readonly Interface.ITextManager textManager;
    private readonly Interface.ITextBuffer textBuffer;
    private readonly Interface.Marker marker;

    public MarkerClient(Interface.ITextManager textManager, Interface.ITextBuffer textBuffer, Interface.Marker marker)
    {
      this.textManager = textManager;
      this.textBuffer = textBuffer;
      this.marker = marker;
    }

    #region IVsTextMarkerClient Members

    public void MarkerInvalidated()
    {
    }

    public int GetTipText(IVsTextMarker pMarker, string[] pbstrText)
    {
      return VSConstants.S_OK;
    }

    public void OnBufferSave(string pszFileName)
    {
    }

    public void OnBeforeBufferClose()
    {
    }

    public int GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
    {
      // Do NOT remove this comment.
      // If we return VSConstants.E_NOTIMPL VS will now show marker tip as before but won't display marker ToolTip.
      // If we return VSConstants.S_OK VS will not show marker tip or marker ToolTip.
      if (pbstrText == null)
      {
        return VSConstants.S_OK;
      }
      return VSConstants.E_NOTIMPL;
    }

    public int ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
    {
      return VSConstants.E_NOTIMPL;
    }

    public void OnAfterSpanReload()
    {
    }

    public int OnAfterMarkerChange(IVsTextMarker pMarker)
    {
      return VSConstants.S_OK;
    }

    #endregion
  }
}
