/*
 * Looks up the registered editor marker IDs for added, changed, deleted and incremental lines,
 * creates TextBuffer wrappers for document text, and moves the caret to a position in a view. The
 * marker IDs are resolved once in the constructor and handed out by GetMarkerTypeMapping.
 * Navigation takes the buffer's read lock first, then passes raw COM pointers for the text manager
 * and the buffer's lines to TextBufferInterop.Navigate.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.VSIP;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;
using Thread=System.Threading.Thread;

namespace PriveLix.VS
{
  public class TextManager : AbstractTextManager
  {
    /// <summary>
    /// Registered marker IDs in a fixed order: added, changed, deleted, incremental.
    /// GetMarkerTypeMapping returns this same array, not a copy.
    /// </summary>
    private readonly int[] markerTypeMapping;

    public TextManager(IVsRunningDocumentTable docTable, IVsTextManager textManager, IVsFontAndColorStorage fontAndColorStorage)
      : base(docTable, textManager, fontAndColorStorage)
    {
      this.markerTypeMapping = new int[]
            {
              GetMarkerType(typeof (LineAddedMarkerType)),
              GetMarkerType(typeof (LineChangedMarkerType)),
              GetMarkerType(typeof (LineDeletedMarkerType)),
              GetMarkerType(typeof (IncrementalMarkerType))
            };
    }

    protected override AbstractTextBuffer CreateTextBuffer(IVsTextLines textLines)
    {
      return new TextBuffer(textLines, VsTextManager, this, MainThread);
    }

    protected override int[] GetMarkerTypeMapping()
    {
      return this.markerTypeMapping;
    }

    public override void GetVisibleLines(ITextView textView, out int startLine, out int endLine)
    {
        Log.Error("TextManager.GetVisibleLines() is reached! Please report this issue.");
        startLine = 0;
        endLine = 0;
    }

    public override void NavigateToLineAndColumn(ITextView textView, int line, int column)
    {
      // Ensure that NavigateTo will work, i.e. that the buffer is locked
      ITextBuffer textBuffer = GetBufferForView(textView);
      using (ILockedTextBuffer textBufferLock = textBuffer.GetReadLock())
      {        
        // The cast requires GetReadLock to return an AbstractLockedTextBuffer, whose Owner
        // supplies the buffer's native lines pointer.
        AbstractLockedTextBuffer AbstractLockedTextBuffer = (AbstractLockedTextBuffer)textBufferLock;
        // GetIUnknownForObject adds a COM reference, and the finally block releases it even when
        // Navigate fails and ThrowOnFailure throws.
        IntPtr textManagerNativePtr = Marshal.GetIUnknownForObject(textManager);

        try
        {
          int result = TextBufferInterop.Navigate(textManagerNativePtr, AbstractLockedTextBuffer.Owner.TextLinesPtr, line, column, line, column);
          NativeMethods.ThrowOnFailure(result);
        }
        finally
        {
          Marshal.Release(textManagerNativePtr);
        }
      }
    }
  }
  public static class DefaultMarkerColors
  {
        public static readonly Color LineAdded = Color.Gold;
        public static readonly Color LineChanged = Color.Gold;
        public static readonly Color LineDeleted = Color.Silver;
        public static readonly Color Incremental = Color.Goldenrod;
    }
}
