/*
 * Tracks a drag-and-drop: it collects the paths reported as added while the drop is in progress.
 * When the drop ends, it pairs those paths with the dragged sources and reports each real copy to
 * the executor. It then returns the controller to its initial state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PriveLix.Utils;

namespace PriveLix.Core {
  public class DroppingToState : AsyncProcGroup {
    private readonly string[] sources;
    /// <summary>
    /// Filled from AfterAdd messages and read only once, when EndDrop arrives.
    /// </summary>
    private readonly List<string> targets = new List<string>();

    public DroppingToState(FileOperationsController context, string[] sourcePaths) : base(context) {
      sources = sourcePaths;
    }

    public override void ProcessMessage(IFileOpMessageProxy msg) {
      if (msg.EndDrop != null) {
        // Added entries are processed before the state switch, while this state still holds the
        // collected targets.
        ProcessAddedEntries();
        Context.ToInitialState();
      } else if (msg.QueryAdd != null) {
        ProcessQueryAdd(msg.QueryAdd);
      } else if (msg.AfterAdd != null) {
        foreach (Node node in msg.AfterAdd.Nodes) {
          targets.Add(node.Path);
        }
      } else if (msg.QueryRename != null) {
        ProcessQueryRename(msg.QueryRename);
      } else if (msg.AfterRename != null) {
        ProcessAfterRename(msg.AfterRename);
      } else {
        base.ProcessMessage(msg);
      }
    }

    private void ProcessAddedEntries() {
      if (targets.Count == 0) {
        return;
      }
      // Without source paths the targets cannot be paired, so each one is logged as not added and
      // the user is shown a message.
      if (sources == null) {
        foreach (string target in targets) {
          Context.Logger.LogOutput(FileOpPrompts.NotAddedBecauseDataObjectFormatUnknown(target));
        }
        Context.Logger.ShowMessage("Files were not added to Subversion after Drag&Drop!\n"
                                    + "Please report this error to PriveLix Ltd.");
      } else {
        Hashtable pathsPairs = PathsMatcher.Match(sources, targets.ToArray());
        // Copies are reported only when matching produced one pair per source; otherwise nothing
        // is sent to the executor.
        if (sources.Length == pathsPairs.Count) {
          foreach (string source in sources) {
            string target = (string)pathsPairs[source];
            // Pairs whose target equals the source are skipped. The others are reported as a copy,
            // with the target's case corrected and the directory flag taken from the source.
            if (!FileUtils.ArePathsEqual(source, target)) {
              string correctTargetPath = FileNameCaseResolver.CorrectPath(target);
              Context.Executor.AfterCopy(new NodePair[] { new NodePair(source, correctTargetPath, Directory.Exists(source)) });
            }
          }
        }
      }
    }
  }
}
