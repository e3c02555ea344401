/*
 * Keeps a list of DiffWindowController objects, one per file path. ShowDiff adds a controller, and
 * a controller is dropped when it raises ControllerFinished. Connect supplies the services before
 * use; after Disconnect, IsDiffAvailable returns false and navigation finds no active window.
 * Windows are looked up in two ways: by path through FileUtils.ArePathsEqual, or by window frame.
 * Navigation commands act only when the active document frame belongs to one of the tracked
 * controllers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ManagedSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core {
  /// <summary>
  /// Opens the built-in diff windows (base against working file), one per file, and keeps track of
  /// them: a second request for the same file activates its window, and difference navigation works
  /// in the active one.
  /// </summary>
  public sealed class InternalDiffController : IInternalDiffController, IInternalDiffCommandExecutor {
    /// <summary>
    /// Holds one entry per open diff window; OnDiffControllerFinished removes an entry when its
    /// window finishes.
    /// </summary>
    private readonly List<DiffWindowController> controllers = new List<DiffWindowController>();
    private IInternalDiffService diffService;
    private IStatusProvider statusProvider;
    private IVisualStudio visualStudio;

    public void Connect(IInternalDiffService internalDiffService, IStatusProvider statusProvider, IVisualStudio visualStudio) {
      this.diffService = internalDiffService;
      this.statusProvider = statusProvider;
      this.visualStudio = visualStudio;
    }

    public void Disconnect() {
      this.diffService = null;
      this.statusProvider = null;
      this.visualStudio = null;
    }

    /// <summary>
    /// Builds a new list, so callers can enumerate it even if a window closes while they do.
    /// </summary>
    public IEnumerable<string> GetPathsForOpenedDiffWindows() {
      List<string> paths = new List<string>();
      foreach (DiffWindowController controller in controllers) {
        paths.Add(controller.LogicalPath);
      }
      return paths;
    }

    public bool IsDiffWindow(IWindowFrame windowFrame, out string logicalFilePath) {
      DiffWindowController controller = FindController(windowFrame);
      logicalFilePath = controller != null ? controller.LogicalPath : null;
      return controller != null;
    }

    /// <summary>
    /// Acts only if a diff window for this path is open and the controller is connected.
    /// </summary>
    public void ReflectDocumentChanges(string documentPath) {
      DiffWindowController controller = FindController(documentPath);
      if (controller != null && visualStudio != null) {
        controller.UpdateAndReloadBaseFile(visualStudio);
      }
    }

    /// <summary>
    /// A versioned text file with a base to compare against can be shown; an unversioned,
    /// ignored or binary file cannot.
    /// </summary>
    public bool IsDiffAvailable(string filePath) {
      // While disconnected, nothing can be shown.
      if (diffService == null) {
        return false;
      }
      RawStatus status = statusProvider.GetActualStatus(filePath);
      // Folders and other non-file nodes have no diff.
      if (status.NodeKind != SvnNodeKind.File) {
        return false;
      }
      // These statuses give no base text to compare against.
      switch (status.TextStatus) {
        case WcStatusKind.None:
        case WcStatusKind.Unversioned:
        case WcStatusKind.Ignored:
        case WcStatusKind.Obstructed:
        case WcStatusKind.External:
        case WcStatusKind.Incomplete:
          return false;
      }
      // A file absent from disk cannot be checked for binary content, and its status already
      // passed the checks above.
      if (!System.IO.File.Exists(filePath)) {
        return true;
      }
      // The client exists only for the binary check and is disposed right after it.
      using (Client client = new Client()) {
        return !client.IsFileBinary(filePath);
      }
    }

    public void ShowDiff(string filePath) {
      ShowDiff(filePath, null);
    }

    /// <summary>
    /// With a text view given, the diff window takes over its visible lines and caret.
    /// </summary>
    public void ShowDiff(string filePath, ITextView activeTextView) {
      // A second request reuses the open window instead of opening a duplicate.
      DiffWindowController controller = FindController(filePath);
      if (controller != null) {
        controller.ActivateWindow();
      } else {
        controller = new DiffWindowController(filePath, statusProvider, diffService);
        // Subscribes before storing the controller, so a finished window is always removed from
        // the list.
        controller.ControllerFinished += OnDiffControllerFinished;
        controllers.Add(controller);
      }

      // The view state is applied to both reused and new windows.
      if (activeTextView != null) {
        ITextManager textManager = visualStudio.TextManager;
        int firstVisibleLine;
        int lastVisibleLine;
        textManager.GetVisibleLines(activeTextView, out firstVisibleLine, out lastVisibleLine);
        controller.SetViewState(firstVisibleLine, lastVisibleLine, textManager.GetCaretPosition(activeTextView));
      }
    }

    /// <summary>
    /// Runs on the thread that called ModalOperationSite.Execute; the diff window reads the base file
    /// itself, so the diff is shown at once.
    /// </summary>
    public Task ShowDiffAsync(IOperationExecutorSite site, string filePath, CancellationToken cancellationToken) {
      ShowDiff(filePath);
      return Task.CompletedTask;
    }

    public bool IsGoToAvailable {
      get { return GetActiveController() != null; }
    }

    public void GoToNextDifference() {
      DiffWindowController controller = GetActiveController();
      if (controller != null) {
        controller.GoToNextDifference();
      }
    }

    public void GoToPreviousDifference() {
      DiffWindowController controller = GetActiveController();
      if (controller != null) {
        controller.GoToPreviousDifference();
      }
    }

    /// <summary>
    /// Returns a controller only when the active document frame is one of the tracked diff windows.
    /// </summary>
    private DiffWindowController GetActiveController() {
      if (visualStudio == null) {
        return null;
      }
      IWindowFrame activeFrame = visualStudio.GetActiveDocumentFrame();
      return activeFrame != null ? FindController(activeFrame) : null;
    }

    private DiffWindowController FindController(string filePath) {
      foreach (DiffWindowController controller in controllers) {
        if (FileUtils.ArePathsEqual(filePath, controller.LogicalPath)) {
          return controller;
        }
      }
      return null;
    }

    private DiffWindowController FindController(IWindowFrame windowFrame) {
      foreach (DiffWindowController controller in controllers) {
        // The static Equals also handles a frame that is null.
        if (Equals(controller.GetWindowFrame(), windowFrame)) {
          return controller;
        }
      }
      return null;
    }

    /// <summary>
    /// Detaches the handler and forgets the controller, so a later ShowDiff for this path opens a
    /// new window.
    /// </summary>
    private void OnDiffControllerFinished(DiffWindowController controller) {
      controller.ControllerFinished -= OnDiffControllerFinished;
      controllers.Remove(controller);
    }
  }
}
