/*
 * Records each file-operation message it receives as a line of C# that replays it, written to the
 * logger as a controller.ProcessMessage(...) call. Before formatting, every incoming message
 * triggers a working-copy scan. Creations and deletions found by that scan are written as
 * statements such as StrictFileDelete or CreateTextFile, so disk changes appear before the message
 * that followed them. The message is then matched by type and handed to a matching Log method,
 * which builds the argument text with the Quote helpers. Paths under the working-copy root are
 * written relative to it with a wc prefix.
 */
using System;
using System.Text;
using PriveLix.Utils;

namespace PriveLix.Core {
  public class FileOpCodeRecorderProxy : IFileOperationsController {
    private readonly IWcRootControl wcRootControl;
    /// <summary>
    /// Created on the first message rather than in the constructor, then reused, so its handlers
    /// are subscribed only once.
    /// </summary>
    private WorkingCopyRecorder wcRecorder;
    private readonly ILogger logger;

    public FileOpCodeRecorderProxy(IWcRootControl wcRootControl, ILogger logger) {
      this.wcRootControl = wcRootControl;
      this.logger = logger;
    }

    public void ProcessMessage(IMessage message) {
      // Runs for every message, including exception messages, before the message itself is
      // formatted.
      LogWorkingCopyChanges();
      // Exception messages add no line of their own; a message type not listed below is ignored
      // the same way.
      if (message is ExceptionMessage) {
        return;
      } else if (message is BeginAddMessage) {
        LogBeginAdd(message as BeginAddMessage);
      } else if (message is EndAddMessage) {
        LogEndAdd(message as EndAddMessage);
      } else if (message is QueryAddMessage) {
        LogQueryAdd(message as QueryAddMessage);
      } else if (message is AfterAddMessage) {
        LogAfterAdd(message as AfterAddMessage);
      } else if (message is QueryRenameMessage) {
        LogQueryRename(message as QueryRenameMessage);
      } else if (message is AfterRenameMessage) {
        LogAfterRename(message as AfterRenameMessage);
      } else if (message is QueryRemoveMessage) {
        LogQueryRemove(message as QueryRemoveMessage);
      } else if (message is BeginRemoveMessage) {
        LogBeginRemove(message as BeginRemoveMessage);
      } else if (message is EndRemoveMessage) {
        LogEndRemove(message as EndRemoveMessage);
      } else if (message is AfterRemoveMessage) {
        LogAfterRemove(message as AfterRemoveMessage);
      } else if (message is BeginDropMessage) {
        LogBeginDrop(message as BeginDropMessage);
      } else if (message is EndDropMessage) {
        LogEndDrop(message as EndDropMessage);
      } else if (message is BeforeDropMessage) {
        LogBeforeDrop(message as BeforeDropMessage);
      } else if (message is BeginDropNotifyMessage) {
        LogBeginDropNotify(message as BeginDropNotifyMessage);
      } else if (message is EndDropNotifyMessage) {
        LogEndDropNotify(message as EndDropNotifyMessage);
      } else if (message is CutMessage) {
        LogCut((CutMessage)message);
      } else if (message is CopyMessage) {
        LogCopy((CopyMessage)message);
      } else if (message is PasteMessage) {
        LogPaste((PasteMessage)message);
      } else if (message is BeginSetPropertyMessage) {
        LogBeginSetProperty(message as BeginSetPropertyMessage);
      } else if (message is EndSetPropertyMessage) {
        LogEndSetProperty(message as EndSetPropertyMessage);
      } else if (message is BeginExecCommandMessage) {
        LogBeginExecCommand((BeginExecCommandMessage)message);
      } else if (message is EndExecCommandMessage) {
        LogEndExecCommand((EndExecCommandMessage)message);
      } else if (message is AfterProjectOpenedMessage) {
        LogAfterProjectOpened((AfterProjectOpenedMessage)message);
      } else if (message is CreateProjectMessage) {
        LogCreateProject((CreateProjectMessage)message);
      } else if (message is BeginProjectWalkMessage) {
        LogBeginProjectWalk((BeginProjectWalkMessage)message);
      } else if (message is EndProjectWalkMessage) {
        LogEndProjectWalk((EndProjectWalkMessage)message);
      } else if (message is BeginSaveItemMessage) {
        LogBeginSaveItem(message as BeginSaveItemMessage);
      } else if (message is EndSaveItemMessage) {
        LogEndSaveItem(message as EndSaveItemMessage);
      }
    }

    /// <summary>
    /// With IsSaveAs true, one item C:\wc\a.cs and root C:\wc, this logs
    /// controller.ProcessMessage(BeginSaveItem(true, @"wc\a.cs"));.
    /// </summary>
    private void LogBeginSaveItem(BeginSaveItemMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("BeginSaveItem({0}, {1})",
                       QuoteBool(message.IsSaveAs),
                       QuotePathList(message.Items));
      LogMessage(msg.ToString());
    }

    private void LogEndSaveItem(EndSaveItemMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("EndSaveItem({0}, {1}, {2})",
                       QuoteBool(message.IsSaveAs),
                       QuoteBool(message.Canceled),
                       QuotePathList(message.Items));
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// The command is written after a CommandType. prefix so it reads as an enum member; the
    /// options use their default string form.
    /// </summary>
    private void LogBeginExecCommand(BeginExecCommandMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("BeginExecCommand({0}, CommandType.{1}, {2})",
                       QuotePath(message.TargetPath), message.Command, message.CommandOptions);
      LogMessage(msg.ToString());
    }

    private void LogEndExecCommand(EndExecCommandMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("EndExecCommand({0}, CommandType.{1}, {2})",
                                              QuotePath(message.TargetPath), message.Command, message.CommandOptions);
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Items are joined with a comma and space on one line; an empty array gives Cut().
    /// </summary>
    private void LogCut(CutMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("Cut(");
      for (int i = 0; i < message.Items.Length; i++) {
        string item = message.Items[i];
        if (i != 0) {
          msg.Append(", ");
        }
        msg.Append(QuotePath(item));
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Same layout as Cut, under the name Copy.
    /// </summary>
    private void LogCopy(CopyMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("Copy(");
      for (int i = 0; i < message.Items.Length; i++) {
        string item = message.Items[i];
        if (i != 0) {
          msg.Append(", ");
        }
        msg.Append(QuotePath(item));
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Effects come first and each item carries its own leading comma, so no index check is needed.
    /// </summary>
    private void LogPaste(PasteMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("Paste({0}", message.Effects);
      foreach (string item in message.Items) {
        msg.AppendFormat(", {0}", QuotePath(item));
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// The added flag, project type GUID and project file come first; then each file of the project
    /// is appended as a further argument.
    /// </summary>
    private void LogAfterProjectOpened(AfterProjectOpenedMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("AfterProjectOpened({0}, {1}, {2}",
                                            QuoteBool(message.IsAdded),
                                            QuoteGuid(message.ProjectType),
                                            QuotePath(message.ProjectFileName)
                      );
      foreach (string projectFile in message.ProjectFiles) {
        msg.AppendFormat(", {0}", QuotePath(projectFile));
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    private void LogCreateProject(CreateProjectMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("CreateProject({0}, {1})",
                        QuotePath(message.ProjectFileName),
                        QuoteBool(message.IsNotInSolutionExplorer)
                      );
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Project walk markers carry no data, so only the empty call is logged.
    /// </summary>
    private void LogBeginProjectWalk(BeginProjectWalkMessage message) {
      LogMessage("BeginProjectWalk()");
    }

    private void LogEndProjectWalk(EndProjectWalkMessage message) {
      LogMessage("EndProjectWalk()");
    }

    /// <summary>
    /// Writes the path and property type, with the closing parenthesis appended separately;
    /// EndSetProperty below uses the same layout.
    /// </summary>
    private void LogBeginSetProperty(BeginSetPropertyMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("BeginSetProperty({0}, {1}",
                                          QuotePath(message.TargetPath),
                                          message.PropertyType
                      );
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    private void LogEndSetProperty(EndSetPropertyMessage message) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("EndSetProperty({0}, {1}",
                                          QuotePath(message.TargetPath),
                                          message.PropertyType
                      );
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Writes the dropped flag and effects; BeginDropNotify below writes the same two values under
    /// its own name.
    /// </summary>
    private void LogEndDropNotify(EndDropNotifyMessage dropMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("EndDropNotify({0}, {1}",
                        QuoteBool(dropMessage.Dropped),
                        dropMessage.Effects
                        );
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    private void LogBeginDropNotify(BeginDropNotifyMessage dropMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("BeginDropNotify({0}, {1}",
                        QuoteBool(dropMessage.Dropped),
                        dropMessage.Effects
                        );
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Items go through QuotePathList, so a null list is logged as the literal null rather than
    /// skipped.
    /// </summary>
    private void LogBeforeDrop(BeforeDropMessage dropMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("BeforeDrop({0}, {1}",
                                    dropMessage.Effect,
                                    QuotePathList(dropMessage.Items)
                      );
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Writes the key state and items; BeginDrop below uses the same format.
    /// </summary>
    private void LogEndDrop(EndDropMessage dropMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("EndDrop({0}, {1}",
                                  dropMessage.KeyState,
                                  QuotePathList(dropMessage.Items)
                      );
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    private void LogBeginDrop(BeginDropMessage dropMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("BeginDrop({0}, {1}",
                                    dropMessage.KeyState,
                                    QuotePathList(dropMessage.Items)
                      );
      msg.Append(")");
      LogMessage(msg.ToString());
    }


    /// <summary>
    /// Builds one node call such as AA(@"wc\a.cs", NodeType.File) from a short prefix, the quoted
    /// path and the directory flag.
    /// </summary>
    private string LogNodeShortcut(string shortcut, string name, bool isDir) {
      string dir = isDir ? "NodeType.Directory" : "NodeType.File";
      string res = string.Format("{0}({1}, {2})", shortcut, QuotePath(name), dir);
      return res;
    }

    /// <summary>
    /// Uses the ARm prefix. Entries are separated by a comma and newline, so each removed node
    /// lands on its own log line.
    /// </summary>
    private void LogAfterRemove(AfterRemoveMessage removeMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("AfterRemove(");
      for (int i = 0; i < removeMessage.Nodes.Length; i++) {
        Node node = removeMessage.Nodes[i];
        if (i != 0) {
          msg.Append(",\n");
        }
        msg.Append(LogNodeShortcut("ARm", node.Path, node.IsDir));
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Logged as a bare name without parentheses, giving controller.ProcessMessage(EndRemove);.
    /// </summary>
    private void LogEndRemove(EndRemoveMessage removeMessage) {
      LogMessage("EndRemove");
    }

    /// <summary>
    /// The first argument is the removal kind, chosen from DeleteFromStorage. Each node then
    /// follows as a new ItemInfo with its quoted path, directory flag and membership flag.
    /// </summary>
    private void LogBeginRemove(BeginRemoveMessage removeMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("BeginRemove(");
      if (removeMessage.DeleteFromStorage) {
        msg.Append("RemoveType.RemoveFromStorage");
      } else {
        msg.Append("RemoveType.ExcludeFromProject");
      }
      for (int i = 0; i < removeMessage.Nodes.Length; i++) {
        NodeWithMember node = removeMessage.Nodes[i];
        msg.AppendFormat(", new ItemInfo({0}, {1}, {2})",
                                QuotePath(node.Path),
                                QuoteBool(node.IsDir),
                                QuoteBool(node.IsMember));

      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    private void LogQueryRemove(QueryRemoveMessage removeMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("QueryRemove(");
      for (int i = 0; i < removeMessage.Nodes.Length; i++) {
        NodeWithResult node = removeMessage.Nodes[i];
        if (i != 0) {
          msg.Append(",\n");
        }
        msg.Append(LogNodeShortcut("QRm", node.Path, node.IsDir));
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Writes source, destination and node type without surrounding parentheses; the caller decides
    /// whether to wrap them in ARen(...).
    /// </summary>
    private void LogARenameNode(StringBuilder msg, NodePair node) {
      msg.AppendFormat("{0}, {1}, ",
                      QuotePath(node.Source),
                      QuotePath(node.Destination));
      if (node.IsDir) {
        msg.Append("NodeType.Directory");
      } else {
        msg.Append("NodeType.File");
      }
    }

    private void LogAfterRename(AfterRenameMessage afterMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("AfterRename(");
      // A single pair is written as plain arguments, as in AfterRename(src, dst, NodeType.File).
      // With two or more pairs, each becomes ARen(src, dst, type) on its own line.
      if (afterMessage.Nodes.Length == 1) {
        LogARenameNode(msg, afterMessage.Nodes[0]);
      } else {
        for (int i = 0; i < afterMessage.Nodes.Length; i++) {
          if (i != 0) {
            msg.Append(",\n");
          }
          msg.Append("ARen(");
          LogARenameNode(msg, afterMessage.Nodes[i]);
          msg.Append(")");
        }
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Produces the same text as LogARenameNode; the result held by NodePairWithResult is not
    /// written.
    /// </summary>
    private void LogQRenameNode(StringBuilder msg, NodePairWithResult node) {
      msg.AppendFormat("{0}, {1}, ",
                      QuotePath(node.Source),
                      QuotePath(node.Destination));
      if (node.IsDir) {
        msg.Append("NodeType.Directory");
      } else {
        msg.Append("NodeType.File");
      }
    }

    /// <summary>
    /// Mirrors LogAfterRename, using QRen for each pair when there is more than one.
    /// </summary>
    private void LogQueryRename(QueryRenameMessage queryMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("QueryRename(");
      if (queryMessage.Nodes.Length == 1) {
        LogQRenameNode(msg, queryMessage.Nodes[0]);
      } else {
        for (int i = 0; i < queryMessage.Nodes.Length; i++) {
          if (i != 0) {
            msg.Append(",\n");
          }
          msg.Append("QRen(");
          LogQRenameNode(msg, queryMessage.Nodes[i]);
          msg.Append(")");
        }
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Each added node becomes an AA(...) entry, one per line.
    /// </summary>
    private void LogAfterAdd(AfterAddMessage addMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("AfterAdd(");
      for (int i = 0; i < addMessage.Nodes.Length; i++) {
        Node node = addMessage.Nodes[i];
        if (i != 0) {
          msg.Append(",\n");
        }
        msg.Append(LogNodeShortcut("AA", node.Path, node.IsDir));
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// Each node becomes a QA(...) entry; only the path and directory flag are written, not the
    /// node's result.
    /// </summary>
    private void LogQueryAdd(QueryAddMessage addMessage) {
      StringBuilder msg = new StringBuilder();
      msg.AppendFormat("QueryAdd(");
      for (int i = 0; i < addMessage.Nodes.Length; i++) {
        NodeWithResult node = addMessage.Nodes[i];
        if (i != 0) {
          msg.Append(",\n");
        }
        msg.Append(LogNodeShortcut("QA", node.Path, node.IsDir));
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// The addExisting flag picks between AddType.Existing and AddType.New; BeginAdd below builds
    /// the same text.
    /// </summary>
    private void LogEndAdd(EndAddMessage addMessage) {
      StringBuilder msg = new StringBuilder();
      msg.Append("EndAdd(AddType.");
      if (addMessage.addExisting) {
        msg.Append("Existing");
      } else {
        msg.Append("New");
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    private void LogBeginAdd(BeginAddMessage beginAddMessage) {
      StringBuilder msg = new StringBuilder();
      msg.Append("BeginAdd(AddType.");
      if (beginAddMessage.addExisting) {
        msg.Append("Existing");
      } else {
        msg.Append("New");
      }
      msg.Append(")");
      LogMessage(msg.ToString());
    }

    /// <summary>
    /// The body is passed as a format argument, not as the format string, so braces inside paths
    /// are not read as placeholders.
    /// </summary>
    private void LogMessage(string message) {
      LogString("controller.ProcessMessage({0});", message);
    }

    /// <summary>
    /// The recorder and its four handlers are set up once; LogChanges then runs on each call and
    /// reports through those handlers.
    /// </summary>
    private void LogWorkingCopyChanges() {
      if (wcRecorder == null) {
        wcRecorder = new WorkingCopyRecorder(wcRootControl);
        wcRecorder.LogDirectoryDeletion += LogDirectoryDeletion;
        wcRecorder.LogFileDeletion += LogFileDeletion;
        wcRecorder.LogDirectoryCreation += LogDirectoryCreation;
        wcRecorder.LogFileCreation += LogFileCreation;
      }
      wcRecorder.LogChanges();
    }

    /// <summary>
    /// Every recorded change is preceded by a marker comment line; a directory deletion is replayed
    /// with StrictDirectoryDelete.
    /// </summary>
    private void LogDirectoryDeletion(string path) {
      LogString("//------------Directory Deleted-----------------");
      LogString("StrictDirectoryDelete({0});", QuotePath(path));
    }

    private void LogFileDeletion(string path) {
      LogString("//------------File Deleted-----------------");
      LogString("StrictFileDelete({0});", QuotePath(path));
    }

    private void LogDirectoryCreation(string path) {
      LogString("//------------Directory Created-----------------");
      LogString("Directory.CreateDirectory({0});", QuotePath(path));
    }

    private void LogFileCreation(string path) {
      LogString("//------------File Created-----------------");
      // The file is recorded with the fixed text body, not its real contents.
      LogString("CreateTextFile({0}, \"body\");", QuotePath(path));
    }

    /// <summary>
    /// The message is used as a format string, so callers pass literal lines without braces or
    /// supply the values through args.
    /// </summary>
    private void LogString(string message, params object[] args) {
      string msg = string.Format(message, args);
      logger.LogOutput(msg);
    }

    /// <summary>
    /// Returns lowercase C# literals, unlike bool.ToString, which gives True or False.
    /// </summary>
    public static string QuoteBool(bool value) {
      return value ? "true" : "false";
    }

    /// <summary>
    /// Renders the GUID as a constructor expression that can be pasted back into code.
    /// </summary>
    public static string QuoteGuid(Guid value) {
      string msg = string.Format("new Guid(\"{0}\")", value.ToString());
      return msg;
    }

    /// <summary>
    /// A null array gives the text null; an empty array gives an empty string.
    /// </summary>
    private string QuotePathList(params string[] paths) {
      if (paths == null) {
        return "null";
      }
      StringBuilder res = new StringBuilder();
      for (int i = 0; i < paths.Length; i++) {
        if (i != 0) {
          res.Append(", ");
        }
        res.Append(QuotePath(paths[i]));
      }
      return res.ToString();
    }

    /// <summary>
    /// Reads the root from wcRootControl on every call, so a change of root takes effect at once.
    /// </summary>
    private string QuotePath(string path) {
      string wcroot = wcRootControl.GetWCRootDirectory();
      return QuotePath(path, wcroot);

    }

    /// <summary>
    /// The prefix check ignores case and cuts off exactly the root's length. For example,
    /// C:\WC\src\a.cs with root c:\wc gives @"wc\src\a.cs". Other paths are kept whole in a
    /// verbatim literal, and null becomes null.
    /// </summary>
    public static string QuotePath(string path, string wcroot) {
      if (path == null) {
        return "null";
      } else {
        if (Str.StartsWithIc(path, wcroot)) {
          string rel = path.Remove(0, wcroot.Length);
          return string.Format("@\"wc{0}\"", rel);
        } else {
          return string.Format("@\"{0}\"", path);
        }
      }
    }
  }

}
