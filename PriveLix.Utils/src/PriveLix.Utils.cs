/*
 * Provides shared helpers for cleanup blocks, background operations, strings, URLs, file paths,
 * shell icons and colors. The cleanup helpers run a cleanup action while making sure the main
 * block's exception is the one that propagates; a failing cleanup is only logged through Log.
 * AsyncExecutor starts an operation through a delegate's BeginInvoke and gets the outcome in a
 * callback on a worker thread. It then hands the outcome to an IThreadSwitcher such as
 * UIThreadSwitcher, which raises the finish event on the control's thread. FileNameCaseResolver
 * and ShellUtils query the file system and the Windows shell; the other helpers are pure string
 * and number functions.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace PriveLix.Utils
{ 
  /// <summary>
  /// Meant to wrap a block: call Exec at the normal end and let Dispose run it if the block was
  /// left early. Because each call clears the invoker first, calling Exec and then Dispose runs the
  /// action only once.
  /// </summary>
  public sealed class SafeFinallyExecutor : IDisposable
  {
    private MethodInvoker invoker;

    public SafeFinallyExecutor(MethodInvoker invoker)
    {
      this.invoker = invoker;
    }

    // End of the guarded block: runs the action once; its exception propagates.
    public void Exec()
    {
      MethodInvoker action = this.invoker;
      // Clearing before the call means that if the action throws here, a later Dispose does not
      // run it again.
      this.invoker = null;
      if (action != null)
        action();
    }

    // The block left before Exec: runs the action once and only logs its exception, so that the block's own exception propagates.
    public void Dispose()
    {
      MethodInvoker action = this.invoker;
      this.invoker = null;
      if (action == null)
        return;

      try
      {
        action();
      }
      catch (Exception ex)
      {
        Log.ReportException(new FinallyBlockSubsequentException(ex));
      }
    }

    /// <summary>
    /// Runs a finally action for a block whose exception (or null) is passed in. If the action
    /// fails while a main exception exists, the action's exception is logged and the main one is
    /// thrown; with no main exception, the action's exception is thrown.
    /// </summary>
    public static void Finally(MethodInvoker invoker, Exception mainBlockEx)
    {
      try
      {
        invoker();
      }
      catch (Exception ex)
      {
        if (mainBlockEx != null)
        {
          Log.ReportException(new FinallyBlockSubsequentException(ex));
          throw mainBlockEx;
        }

        throw ex;
      }

      if (mainBlockEx != null)
      {
        // The trace is logged first because throwing the stored exception object with throw starts
        // a new stack trace for it.
        Log.Error("Stack trace: {0}", mainBlockEx.StackTrace);
        throw mainBlockEx;
      }
    }
  }
  /// <summary>
  /// Holds only the most recently started operation in asyncState. Execute, Cancel and Canceled are
  /// called on the caller's thread, OnOperationFinished runs on a worker thread, and
  /// OnAfterOperation runs wherever threadSwitcher sends it.
  /// </summary>
  public class AsyncExecutor
  {
    private readonly IThreadSwitcher threadSwitcher;
    private AsyncOperationState asyncState;
    private delegate void OnAfterOperationDelegate(AsyncOperationState state, Exception occurredException);

    public AsyncExecutor(IThreadSwitcher threadSwitcher)
    {
      this.threadSwitcher = threadSwitcher;
    }

    public event AsyncOperationEventHandler OnBeforeOperationStarted;
    public event AsyncOperationResultsHandler OnAfterOperationFinished;

    public void Execute(IAsyncOperation operation)
    {
      AsyncOperationInvoker invoker = new AsyncOperationInvoker(operation.Execute);
      // A second Execute before the first finishes replaces this state, so Cancel and Canceled
      // then refer only to the newer operation.
      this.asyncState = new AsyncOperationState(operation, invoker);

      this.FireBeforeOperationStarted(operation);
      invoker.BeginInvoke(this.OnOperationFinished, this.asyncState);
    }

    public void Cancel()
    {
      if (this.asyncState != null)
      {
        this.asyncState.Cancel();
      }
    }

    public bool Canceled
    {
      get { return this.asyncState != null && this.asyncState.Canceled; }
    }

    private void OnOperationFinished(IAsyncResult ar)
    {
      AsyncOperationState state = (AsyncOperationState) ar.AsyncState;
      AsyncOperationInvoker invoker = state.Invoker;
      Exception occurredException = null;

      try
      {
        // EndInvoke rethrows any exception from operation.Execute; it is captured so it reaches
        // OnAfterOperationFinished instead of being lost on the worker thread.
        invoker.EndInvoke(ar);
      }
      catch (Exception ex)
      {
        occurredException = ex;
      }

      this.threadSwitcher.Invoke(new OnAfterOperationDelegate(this.OnAfterOperation), state, occurredException);
    }

    private void OnAfterOperation(AsyncOperationState state, Exception occurredException)
    {
      this.FireAfterOperationFinished(state.Operation, occurredException);
      // Disposed only after the handlers run, so they can still read the operation's results.
      state.Operation.Dispose();
      // An older operation finishing late must not clear the state of a newer one started since.
      if (this.asyncState == state)
      {
        this.asyncState = null;
      }
    }

    private void FireBeforeOperationStarted(IAsyncOperation operation)
    {
      if (OnBeforeOperationStarted != null)
      {
        OnBeforeOperationStarted(operation);
      }
    }

    private void FireAfterOperationFinished(IAsyncOperation operation, Exception exception)
    {
      if (OnAfterOperationFinished != null)
      {
        OnAfterOperationFinished(operation, exception);
      }
    }
  }

  public class AsyncOperationState
  {
    private readonly IAsyncOperation operation;
    private readonly AsyncOperationInvoker invoker;
    private bool canceled;

    public AsyncOperationState(IAsyncOperation operation, AsyncOperationInvoker invoker)
    {
      this.operation = operation;
      this.invoker = invoker;
    }

    public void Cancel()
    {
      // If the operation's Cancel throws, the canceled flag stays false.
      this.operation.Cancel();
      this.canceled = true;
    }


    public IAsyncOperation Operation
    {
      get { return this.operation; }
    }

    public AsyncOperationInvoker Invoker
    {
      get { return this.invoker; }
    }

    public bool Canceled
    {
      get { return this.canceled; }
    }
  }
  public class UIThreadSwitcher : IThreadSwitcher
  {
    private readonly Control control;

    public UIThreadSwitcher(Control control)
    {
      this.control = control;
    }

    /// <summary>
    /// When called off the control's thread, Control.Invoke runs the delegate synchronously on that
    /// thread; otherwise it runs directly. Any exception is logged and null is returned, so a null
    /// result can also mean failure.
    /// </summary>
    public object Invoke(Delegate method, params object[] args)
    {
      try
      {
        if (this.control.InvokeRequired)
        {
          return this.control.Invoke(method, args);
        }

        return method.DynamicInvoke(args);
      }
      catch (Exception ex)
      {
        Log.ReportException(ex);
        return null;
      }
    }
  }
  public sealed class Str
  {
    /// <summary>
    /// Checks if the specified string starts with a specified case-insensitive string.
    /// </summary>
    /// <param name="str">String to be compared.</param>
    /// <param name="startWith">The case-insensitive string to compare.</param>
    /// <returns>true if the specified string starts with a specfied string; otherwise false.</returns>
    public static bool StartsWithIc(string str, string startWith)
    {
      // Without this check Compare would compare only the shorter length; for example, "He" would
      // match "Hello" reversed as arguments.
      if (str.Length < startWith.Length)
      {
        return false;
      }

      return string.Compare(str, 0, startWith, 0, startWith.Length, true,
                            System.Globalization.CultureInfo.InvariantCulture) == 0;
    }
  }
  public class EnumComparer<T> : IComparer<T>
  {
    private T[] compareOrder;

    public EnumComparer(T[] compareOrder)
    {
      this.compareOrder = compareOrder;
    }

    /// <summary>
    /// Orders values by their position in compareOrder. A value not in the array gets index -1 and
    /// sorts before all listed ones; two different unlisted values compare as equal. With order [B,
    /// A], Compare(A, B) gets indexes 1 and 0 and returns 1.
    /// </summary>
    public int Compare(T x, T y)
    {
      if (x.Equals(y))
      {
        return 0;
      }

      int indexX = Array.IndexOf(this.compareOrder, x);
      int indexY = Array.IndexOf(this.compareOrder, y);

      if (indexX > indexY)
      {
        return 1;
      }

      if (indexX < indexY)
      {
        return -1;
      }

      return 0;
    }
  }
  public static class VisualStudioUtils
  {
    /// <summary>
    /// The checks are prefix matches and case-sensitive, so
    /// "Software\Microsoft\VisualStudio\11.0Exp" gives VS2012. Any root that matches none of the
    /// four, including other versions, gives PreVS2010.
    /// </summary>
    public static VisualStudioVer GetVSVersion(string virtualRegistryRoot)
    {
      if (IsVS2010(virtualRegistryRoot))
      {
        return VisualStudioVer.VS2010;
      }

      if (IsVS2012(virtualRegistryRoot))
      {
        return VisualStudioVer.VS2012;
      }

      if (IsVS2013(virtualRegistryRoot))
      {
        return VisualStudioVer.VS2013;
      }

      if (IsVS2015(virtualRegistryRoot))
      {
        return VisualStudioVer.VS2015;
      }

      return VisualStudioVer.PreVS2010;
    }

    private static bool IsVS2010(string virtualRegistryRoot)
    {
      System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^Software\\Microsoft\\VisualStudio\\10\.0.*$");
      return regex.Match(virtualRegistryRoot).Success;
    }

    private static bool IsVS2012(string virtualRegistryRoot)
    {
      System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^Software\\Microsoft\\VisualStudio\\11\.0.*$");
      return regex.Match(virtualRegistryRoot).Success;
    }

    private static bool IsVS2013(string virtualRegistryRoot)
    {
      System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^Software\\Microsoft\\VisualStudio\\12\.0.*$");
      return regex.Match(virtualRegistryRoot).Success;
    }

    private static bool IsVS2015(string virtualRegistryRoot)
    {
      System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^Software\\Microsoft\\VisualStudio\\14\.0.*$");
      return regex.Match(virtualRegistryRoot).Success;
    }
  }
  public class URL
  {
    public static string Combine(string url, params string[] components)
    {
      StringBuilder sb = new StringBuilder(url);
      foreach (string component in components)
      {
        sb.Append("/");
        sb.Append(component);
      }
      return sb.ToString();
    }

    public static string MakeCanonicalUrl(string raw)
    {
      string canonical = new Uri(raw).ToString();
      return canonical;
    }

    public static string MakeCanonical(string path)
    {
      if (UNC.IsUNCPath(path))
      {
        path = path.Substring(2); // Strip "\\" for UNC paths
        return @"\" + path.Replace(@"\", "/");
      }

      return path.Replace(@"\", "/");
    }

    public static string MakeLocalURL(string path)
    {
      return string.Format("file:///{0}", MakeCanonical(path));
    }

    public static bool IsURL(string path)
    {
      const string URLRegexPattern = @"^[a-z\+\-\.\d]+\:\/\/";
      System.Text.RegularExpressions.Regex regex =
          new System.Text.RegularExpressions.Regex(URLRegexPattern);

      path = path.TrimStart();
      return regex.Match(path.TrimStart()).Success;
    }

    public static string GetParentName(string path)
    {
      path = path.TrimEnd('/', ' ');

      int position = path.Length;
      if (position == 0)
      {
        return null;
      }
      // The pre-decrement leaves position on the last "/", or on 0 if none is found after the
      // first character.
      while (position > 0 && path[--position] != '/')
      {
      }

      if (position == 0)
      {
        return null;
      }

      string parent = path.Substring(0, position);
      if (!IsURL(parent))
      {
        return null;
      }

      return parent;
    }

    public static string StripBasePath(string fullPath, string basePath)
    {
      string result = fullPath.Remove(0, basePath.Length);
      return result.TrimStart('/');
    }
  }
  public class FileNameCaseResolver
  {
    public static string CorrectPath(string path)
    {
      return CorrectAbsolutePath(Path.GetFullPath(path), false);
    }

    public static string CorrectPathParent(string path)
    {
      return CorrectAbsolutePath(Path.GetFullPath(path), true);
    }

    /// <summary>
    /// Walks the path one element at a time and asks the file system for the entry matching each
    /// element, so resultPath takes the on-disk casing. "c:\windows\foo.txt", with no foo.txt
    /// present, gives "C:\Windows\foo.txt" if the folder is stored as "Windows". With
    /// excludeLastNode the last element is kept as given.
    /// </summary>
    private static string CorrectAbsolutePath(string path, bool excludeLastNode)
    {
      string[] pathElements = FileUtils.SplitIntoElements(path);

      // Make disk letter upper to avoid uncertainty like 'C:' and 'c:'.
      if (!UNC.IsUNCPath(path))
      {
        pathElements[0] = pathElements[0].ToUpperInvariant();
      }

      string resultPath = FileUtils.EnsureDirSeparator(pathElements[0]);

      int elementIndex = 1;
      for (; elementIndex < pathElements.Length; elementIndex++)
      {
        string element = pathElements[elementIndex];
        try
        {
          if (excludeLastNode && elementIndex == pathElements.Length - 1)
          {
            break;
          }

          // The element is used as a search pattern in resultPath; the returned entries are full
          // paths, so entries[0] becomes the next directory to search.
          string[] entries = Directory.GetFileSystemEntries(resultPath, element);
          if (entries.Length == 0)
          {
            break;
          }

          resultPath = entries[0];
        }
        catch (DirectoryNotFoundException)
        {
          break;
        }
      }

      // Elements after the first missing one, or the excluded last one, are appended unchanged.
      while (elementIndex < pathElements.Length)
      {
        resultPath = Path.Combine(resultPath, pathElements[elementIndex]);
        elementIndex++;
      }

      return resultPath;
    }
  }
  public static class ShellUtils
  {
    public static Icon GetFileIcon(string path, Win32.FileAttributes fileAttributes)
    {
      Win32.SHFILEINFO fileInfo = new Win32.SHFILEINFO();
      // With USEFILEATTRIBUTES the shell picks the icon from the name and given attributes, so the
      // file need not exist.
      IntPtr hResult = Win32.SHGetFileInfo(path, (uint)fileAttributes, ref fileInfo,
                                  (uint)Marshal.SizeOf(fileInfo),
                                  Win32.SHGFI.ICON | Win32.SHGFI.SMALLICON | Win32.SHGFI.USEFILEATTRIBUTES);

      if (hResult == IntPtr.Zero)
        throw new Exception("Cannot get file icon from shell.");

      try
      {
        using (Icon originalIcon = Icon.FromHandle(fileInfo.hIcon))
        {
          return new Icon(originalIcon, originalIcon.Size);
        }
      }
      finally
      {
        // The shell's icon handle is destroyed whether or not building the returned icon
        // succeeded.
        Win32.DestroyIcon(fileInfo.hIcon);
      }
    }
  }
  public static class SafeTryFinally
  {
    /// <summary>
    /// Runs finallyBlock once in either case. If the body throws, a failure in finallyBlock is only
    /// logged and the body's exception is rethrown with its stack intact. If the body succeeds, a
    /// failure in finallyBlock propagates normally.
    /// </summary>
    public static void Do(MethodInvoker bodyBlock, MethodInvoker finallyBlock)
    {
      try
      {
        bodyBlock();
      }
      catch (Exception)
      {
        try
        {
          finallyBlock();
        }
        catch (Exception ex)
        {
          Log.ReportException(new FinallyBlockSubsequentException(ex));
        }

        throw;
      }

      finallyBlock();
    }
  }

  [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
  public sealed class ProductVersionAttribute : Attribute
  {
    private string version;

    public ProductVersionAttribute(string version)
    {
      this.version = version;
    }

    public string Version
    {
      get { return this.version; }
    }
  }

  public static class ColorUtils
  {
    private static int Sqr(int val) {
        return val * val;
    }

    /// <summary>
    /// Squared RGB distance with alpha ignored; the largest value, 3 × 255² = 195075, fits in an
    /// int.
    /// </summary>
    private static int ColorMetric(Color a, Color b) {
        return Sqr(a.R - b.R) + Sqr(a.G - b.G) + Sqr(a.B - b.B);
    }

    /// <summary>
    /// The method determines whether the color is regard as the dark or light. This is not a check if color is RGB.Black or something likes that!
    /// </summary>
    /// <param name="color">The base color</param>
    /// <returns>True if color is dark, otherwise false</returns>
    public static bool CanBeConsideredDark(Color color) {
        int dist1 = ColorMetric(color, Color.Black);
        int dist2 = ColorMetric(color, Color.White);
        // A tie counts as light. Gray 128 is 49152 from black and 48387 from white, so it is
        // light; gray 127 has the distances swapped and is dark.
        return dist1 < dist2;
    }
  }
}
