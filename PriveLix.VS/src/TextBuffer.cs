/*
 * Wraps an editor text lines object. It keeps a native IUnknown pointer for interop calls,
 * subscribes itself to line change events in the constructor, unsubscribes in Dispose, and raises
 * TextChanged for each change notification. Read locks are taken natively before a subclass builds
 * the locked wrapper. TextBuffer is the concrete subclass; it supplies LockedTextBuffer and
 * track-changes suppression through a privately declared COM interface.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;
using Thread=System.Threading.Thread;
using NativeMethods = Microsoft.VisualStudio.VSIP.NativeMethods;

namespace PriveLix.VS
{
  public abstract class AbstractTextBuffer : ITextBuffer, IVsTextLinesEvents, IDisposable
  {
    public delegate void TextChangedHandler(ITextBuffer textBuffer, TextLineChange change);

    private readonly IVsTextManager vsTextManager;
    private readonly ITextManager textManager;
    private readonly Thread mainThread;

    private readonly IVsTextLines textLines;
    private readonly IntPtr textLinesPtr;
    private bool disposed = false;

    /// <summary>
    /// Cookie returned by Advise; Dispose needs it to Unadvise the same subscription.
    /// </summary>
    private uint lineCookie;

    private TextChangedHandler onTextChanged;

    /// <summary>
    /// Counts the changes, as the version of the snapshots GetCurrentSnapshot takes.
    /// </summary>
    private int version;
    private readonly StrongBox<LineSpan> editedArea = new StrongBox<LineSpan>();

    public AbstractTextBuffer(IVsTextLines textLines, IVsTextManager vsTextManager, ITextManager textManager, Thread mainThread)
    {
      this.vsTextManager = vsTextManager;
      this.textManager = textManager;
      this.mainThread = mainThread;

      this.textLines = textLines;
      // This adds a COM reference that is held until Dispose releases it, so TextLinesPtr is valid
      // only until then.
      this.textLinesPtr = Marshal.GetIUnknownForObject(TextLines);

      IConnectionPoint connectionPoint = GetTextLinesConnectionPoint(typeof(IVsTextLinesEvents));
      connectionPoint.Advise(this, out this.lineCookie);
    }

    public IVsTextLines TextLines
    {
      get
      {
        return this.textLines;
      }
    }

    public IntPtr TextLinesPtr
    {
      get
      {
        return this.textLinesPtr;
      }
    }

    public ITextManager TextManager
    {
      get
      {
        return this.textManager;
      }
    }

    protected Thread MainThread
    {
      get
      {
        return this.mainThread;
      }
    }

    public void Dispose()
    {
      AssertMainThread();

      // The event subscription is removed before the native reference is released.
      IConnectionPoint connectionPoint = GetTextLinesConnectionPoint(typeof(IVsTextLinesEvents));
      connectionPoint.Unadvise(this.lineCookie);

      this.disposed = true;
      Marshal.Release(this.textLinesPtr);
    }

    /// <summary>
    /// Looks the connection point up by the event interface's GUID. The constructor and Dispose
    /// both use it for IVsTextLinesEvents.
    /// </summary>
    private IConnectionPoint GetTextLinesConnectionPoint(Type eventType)
    {
      IConnectionPointContainer cpc = (IConnectionPointContainer)this.textLines;
      Guid eventGuid = eventType.GUID;
      IConnectionPoint connectionPoint;
      cpc.FindConnectionPoint(ref eventGuid, out connectionPoint);

      return connectionPoint;
    }

    public event TextChangedHandler TextChanged
    {
      add
      {
        this.onTextChanged += value;
      }
      remove
      {
        this.onTextChanged -= value;
      }
    }

    /// <summary>
    /// Only the first entry of the change array is forwarded. Handler exceptions are logged and
    /// swallowed, so they never propagate back into the editor's COM call.
    /// </summary>
    public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
    {
      System.Threading.Interlocked.Increment(ref this.version);
      try
      {
        if (onTextChanged != null)
        {
          onTextChanged(this, pTextLineChange[0]);
        }
      }
      catch (Exception exception)
      {
        Log.ReportException(exception);
      }
    }

    public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
    {
    }

    public override int GetHashCode()
    {
      return TextLines == null ? 0 : TextLines.GetHashCode();
    }

    /// <summary>
    /// Equality follows the wrapped lines object, matching GetHashCode. Only a TextBuffer instance
    /// can compare equal to another object.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(this, obj))
        return true;

      TextBuffer other = obj as TextBuffer;
      if (other == null)
        return false;

      if (!Equals(TextLines, other.TextLines))
        return false;

      return true;
    }

    /// <summary>
    /// Each call builds new TextView wrappers for the views on these lines, so wrappers from
    /// different calls are distinct objects.
    /// </summary>
    public ITextView[] GetViews()
    {
      AssertMainThread();

      List<ITextView> result = new List<ITextView>();
      TextViewEnumerator enumerator = new TextViewEnumerator(this.vsTextManager, TextLines);
      foreach (IVsTextView textView in enumerator)
      {
        TextView textViewImpl = new TextView(textView);
        result.Add(textViewImpl);
      }

      return result.ToArray();
    }

    public ILockedTextBuffer GetReadLock()
    {
      // The native read lock is taken first, so a failure throws before any wrapper exists.
      // Callers dispose the returned object, as NavigateToLineAndColumn does with using.
      int result = TextBufferInterop.ReadLock(this.textLinesPtr);
      NativeMethods.ThrowOnFailure(result);

      return CreateLockedTextBuffer();
    }

    protected abstract ILockedTextBuffer CreateLockedTextBuffer();

    public void SuppressTrackChanges(bool suppress)
    {
      AssertMainThread();
      DoSuppressTrackChanges(suppress);
    }

    protected abstract void DoSuppressTrackChanges(bool suppress);

    /// <summary>
    /// A buffer that is not a disk file (an output or console pane) has no document.
    /// </summary>
    public PriveLix.VS.Interface.ITextDocument Document
    {
      get
      {
        using (ILockedTextBuffer lockedBuffer = GetReadLock())
        {
          return lockedBuffer.IsDiskFile() ? new LockedTextBufferDocument(this) : null;
        }
      }
    }

    public ITextBufferSnapshot GetCurrentSnapshot()
    {
      return new LockedTextBufferSnapshot(this, System.Threading.Volatile.Read(ref this.version), this.editedArea);
    }

    protected void AssertMainThread()
    {
    }
  }

  public class TextBuffer : AbstractTextBuffer
  {
    public TextBuffer(IVsTextLines textLines, IVsTextManager vsTextManager, ITextManager textManager, Thread mainThread)
        : base(textLines, vsTextManager, textManager, mainThread)
    {
    }

    protected override ILockedTextBuffer CreateLockedTextBuffer()
    {
      return new LockedTextBuffer(this, MainThread);
    }

    protected override void DoSuppressTrackChanges(bool suppress)
    {
      // The cast is a COM QueryInterface. A buffer that lacks the interface leaves suppression
      // unchanged.
      IVsTextBufferEx trackChangesBuffer = TextLines as IVsTextBufferEx;

      if (trackChangesBuffer != null)
      {
          trackChangesBuffer.SetTrackChangesSuppression(suppress);
      }
    }

    /// <summary>
    /// Because the interface is IUnknown-based, its methods bind by declaration order.
    /// GetTrackChanges must stay first even though only SetTrackChangesSuppression is called.
    /// </summary>
    [Guid("9F0823E9-544D-4FA0-9400-0D602C9A510E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IVsTextBufferEx
    {
      void GetTrackChanges([MarshalAs(UnmanagedType.Bool)] out bool pfIsTracking);
      void SetTrackChangesSuppression([In, MarshalAs(UnmanagedType.Bool)] bool fSupress);
    }
  }

}
