/*
 * Keeps one merge window controller per conflicted file. Asking to open a file that already has a
 * controller reactivates that window instead of creating another. Services are attached through
 * Connect and detached through Disconnect; while detached, no file counts as mergeable. Invalidate
 * closes every window whose file no longer qualifies. A controller leaves the list when it raises
 * ControllerFinished.
 */
using System.Collections.Generic;
using System.IO;
using ManagedSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core {
  public sealed class InternalMergeController : IInternalMergeController, IInternalMergeCommandExecutor {
    private readonly IInternalMergeModel mergeModel;
    private readonly IMessageBoxExecutor messageBox;
    /// <summary>
    /// Open controllers; entries are removed only by OnMergeControllerFinished.
    /// </summary>
    private readonly List<MergeWindowController> controllers = new List<MergeWindowController>();
    private IStatusProvider statusProvider;
    private IVisualStudio visualStudio;
    private IInternalMergeService mergeService;

    public InternalMergeController(IInternalMergeModel mergeModel, IMessageBoxExecutor messageBox) {
      this.mergeModel = mergeModel;
      this.messageBox = messageBox;
    }

    public void Connect(IInternalMergeService internalMergeService, IStatusProvider statusProvider, IVisualStudio visualStudio) {
      this.mergeService = internalMergeService;
      this.statusProvider = statusProvider;
      this.visualStudio = visualStudio;
    }

    /// <summary>
    /// After this, IsMergeAvailable returns false for any path, so a following Invalidate closes
    /// every open window.
    /// </summary>
    public void Disconnect() {
      this.statusProvider = null;
      this.mergeService = null;
      this.visualStudio = null;
    }

    public void Invalidate() {
      // Windows are closed in a second pass, so the controllers list is not changed while it is
      // being enumerated.
      List<MergeWindowController> controllersToClose = new List<MergeWindowController>();
      foreach(MergeWindowController controller in controllers) {
        if (!IsMergeAvailable(controller.LogicalPath)) {
          controllersToClose.Add(controller);
        }
      }
      foreach (MergeWindowController controller in controllersToClose) {
        controller.CloseWindow();
      }
    }

    /// <summary>
    /// A file qualifies only if services are connected, its status is a file node with conflicted
    /// text, and the model does not report it as binary.
    /// </summary>
    public bool IsMergeAvailable(string filePath) {
      if (mergeService == null) {
        return false;
      }
      RawStatus status = statusProvider.GetActualStatus(filePath);
      if (status.NodeKind != SvnNodeKind.File) {
        return false;
      }
      if (status.TextStatus != WcStatusKind.Conflicted) {
        return false;
      }
      return !mergeModel.IsFileBinary(filePath);
    }

    private MergeWindowController FindController(string filePath) {
      foreach (MergeWindowController controller in controllers) {
        if (FileUtils.ArePathsEqual(filePath, controller.LogicalPath)) {
          return controller;
        }
      }
      return null;
    }

    /// <summary>
    /// Unsubscribes before removal, so the finished controller holds no reference back to this
    /// object through the event.
    /// </summary>
    private void OnMergeControllerFinished(MergeWindowController controller) {
      controller.ControllerFinished -= OnMergeControllerFinished;
      controllers.Remove(controller);
    }

    public void OpenMergeWindow(string filePath) {
      // Paths are compared with ArePathsEqual, so a second request for the same file reaches the
      // existing controller.
      MergeWindowController controller = FindController(filePath);
      if (controller != null) {
        controller.ActivateWindow();
      } else {
        controller = new MergeWindowController(filePath, mergeService, mergeModel, messageBox, visualStudio);
        controller.ControllerFinished += OnMergeControllerFinished;
        controllers.Add(controller);
      }
    }
  }
}
