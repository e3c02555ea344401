/*
 * Follows the IDE through a save-as, answering its rename, add and remove queries and recording
 * the paths it reports afterwards. When EndSaveItem arrives, recorded renames and matched
 * additions are reported to the executor as copies, and the controller returns to its initial
 * state. Messages that match none of the checks are ignored here, unlike in the base state, which
 * logs them and moves to the error state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PriveLix.Utils;

namespace PriveLix.Core {
    /// <summary>
    /// State for controlling and intercepting saving solution/project or item as a new set of
    /// objects by VS IDE. SVN may need to add contents of those objects to repository as a new ones.
    /// </summary>
    public class SavingAsState : AsyncProcGroup {
        /// <summary>
        /// Paths being saved under new names, later matched against the added paths to find each
        /// one's destination.
        /// </summary>
        readonly string[] sources;

        readonly List<string> added = new List<string>();
        readonly List<string> removed = new List<string>();
        readonly List<NodePair> renamed = new List<NodePair>();

        public SavingAsState(FileOperationsController context, string[] sources) : base(context) {
            this.sources = sources;
        }

        public override void ProcessMessage(IFileOpMessageProxy msg) {
            // EndSaveItem is checked first, so the copy reports are sent before the controller
            // leaves this state.
            if (msg.EndSaveItem != null) {
                ProcessSavedAsEntries();
                Context.ToInitialState();
                return;
            }

            if (msg.QueryRename != null) {
                // A rename query is answered through the copy check, so the save-as is judged as a
                // copy of the nodes.
                msg.QueryRename.Result = ProcessQueryCopy(msg.QueryRename.Nodes);
                return;
            }

            if (msg.AfterRename != null) {
                renamed.AddRange(msg.AfterRename.Nodes);
                return;
            }

            if (msg.QueryAdd != null) {
                ProcessQueryAdd(msg.QueryAdd);
                return;
            }

            if (msg.AfterAdd != null) {
                foreach (Node n in msg.AfterAdd.Nodes) {
                    added.Add(n.Path);
                }
                return;
            }

            if (msg.QueryRemove != null) {
                ProcessQueryRemove(msg.QueryRemove);
                return;
            }

            if (msg.AfterRemove != null) {
                foreach (Node n in msg.AfterRemove.Nodes) {
                    removed.Add(n.Path);
                }
                return;
            }

        }

        private void ProcessSavedAsEntries() {
            if (renamed.Count > 0) {
                Context.Executor.AfterCopy(renamed.ToArray());
            }

            if (added.Count == 0) {
                return;
            }

            // Additions are reported only if every source gets a match: with two sources and a
            // one-entry map, no copy is sent.
            Hashtable fileMap = PathsPatternMatcher.Match(sources, added.ToArray());

            if (fileMap != null && sources.Length == fileMap.Count) {
                foreach (string source in sources) {
                    string destProto = (string)fileMap[source];
                    // The matched path has its case corrected before being reported as the
                    // destination.
                    string dest = FileNameCaseResolver.CorrectPath(destProto);
                    Context.Executor.AfterCopy(
                        new NodePair[] {
                            new NodePair(source, dest, Directory.Exists(source))
                        }
                    );
                }
            }
        }
    }
}
