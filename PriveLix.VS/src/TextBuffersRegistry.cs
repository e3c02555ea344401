/*
 * Keeps one AbstractTextBuffer per IVsTextLines in a Hashtable keyed by the lines object. A buffer
 * is registered once and can then be looked up. Unregistering removes it and disposes it, so the
 * registry ends each buffer's life.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using PriveLix.VS.Interface;
using Thread=System.Threading.Thread;

namespace PriveLix.VS
{
  public class TextBuffersRegistry
  {
    private readonly IVsTextManager vsTextManager;
    private readonly ITextManager textManager;
    private readonly Thread mainThread;
    private readonly System.Collections.Hashtable registry = new System.Collections.Hashtable();

    public TextBuffersRegistry(IVsTextManager vsTextManager, ITextManager textManager, Thread mainThread)
    {
      this.vsTextManager = vsTextManager;
      this.textManager = textManager;
      this.mainThread = mainThread;
    }

    public bool IsRegistered(IVsTextLines textLines)
    {
      AssertMainThread();
      return registry.ContainsKey(textLines);
    }

    public void RegisterBuffer(AbstractTextBuffer textBuffer)
    {
      AssertMainThread();

      // A second registration for the same lines object throws instead of replacing the existing
      // buffer.
      if (!registry.ContainsKey(textBuffer.TextLines))
      {
        registry[textBuffer.TextLines] = textBuffer;
      }
      else
      {
        throw new System.Exception("Text buffer instance is already registered.");
      }
    }

    public AbstractTextBuffer GetBuffer(IVsTextLines textLines)
    {
      AssertMainThread();

      if (registry.ContainsKey(textLines))
      {
        return (AbstractTextBuffer)registry[textLines];
      }

      // Lines that were never registered return null rather than throwing.
      return null;
    }

    public void UnregisterBuffer(IVsTextLines textLines)
    {
      AssertMainThread();

      // Requires a registered key, because the Hashtable indexer yields null for a missing one.
      // The entry is removed before Dispose runs.
      AbstractTextBuffer textBuffer = (AbstractTextBuffer)registry[textLines];
      registry.Remove(textLines);
      textBuffer.Dispose();
    }

    private void AssertMainThread()
    {
    }
  }
}
