/*
 * Client for Subversion working copies and repositories that does no Subversion work in its own
 * process. Each public operation acquires a worker from a WorkerProcessPool, writes a command code
 * and its arguments in a fixed order, flushes, and then reads response codes in a loop. The loop
 * ends on a success code, followed by a payload and the terminator value, or on an error code
 * carrying a serialized exception. Codes in between, such as notifications, progress and
 * authentication prompts, go to DefaultResponseHandler, which raises this client's events and
 * writes any reply back on the same worker. Cancellation reaches the worker as a duplicated wait
 * handle, and exceptions received from the worker are rethrown on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using PriveLix.Utils;
using PriveLix.Subversion.IPC;

namespace PriveLix.Subversion
{
    // Represents Svn working copy client.
    public sealed class SvnClient : IDisposable
    {
        /// <summary>
        /// Absolute form of the configuration directory, or null when none was given. It is sent as
        /// the first string argument of most commands. Several commands never send it: check_path,
        /// get_path_urls, get_prop, is_binary_file, get_last_changed_rev, get_keywords,
        /// get_translate_args, crash_test, the translate commands and get_dir.
        /// </summary>
        private readonly string configDir;
        /// <summary>
        /// Pool that every operation draws one worker from for the length of the call.
        /// OpenRemoteSession is the one exception: the handle it acquires is handed to the returned
        /// RemoteSession.
        /// </summary>
        private readonly WorkerProcessPool workerProcessPool;

        /// <summary>
        /// Integer that every success payload must end with. ReadAndCheckSuccessTerminator compares
        /// against it so that a payload read with the wrong field count or order fails at once
        /// instead of silently misreading later messages.
        /// </summary>
        private const int IpcSuccessTerminator = 1;
        /// <summary>
        /// Response code compared as a raw integer rather than an IpcCommand member. Only the
        /// GetStatus loop checks for it, and each occurrence is followed by one status record.
        /// </summary>
        private const int IpcStatusItem = 3;
        /// <summary>
        /// Raw response code that TranslateStrings expects after each ipc_cmd_translate request; it
        /// precedes the translated string.
        /// </summary>
        private const int IpcTranslatedString = 4;

        /// <summary>
        /// Raised by DoSimpleAuth when the worker sends ipc_cmd_svn_auth_simple. Handlers run on
        /// the calling thread inside the operation's read loop. Returning null sends an abort
        /// reply, throwing OperationCanceledException sends a cancel reply, and any other exception
        /// escapes the operation. With several handlers attached, the delegate invocation returns
        /// the last handler's result.
        /// </summary>
        public event SimpleAuthCallback SimpleAuth;
        /// <summary>
        /// Raised by FireAuthSSLServerTrust when the worker sends
        /// ipc_cmd_svn_auth_ssl_server_trust. The null, cancel and accept rules are the same as for
        /// SimpleAuth, and the returned credentials decide which failures are accepted.
        /// </summary>
        public event AuthSSLServerTrustCallback AuthSSLServerTrust;
        /// <summary>
        /// Raised once for each ipc_cmd_notify message with a WcNotify built from it. The message
        /// is read from the worker whether or not a handler is attached.
        /// </summary>
        public event ItemOperationCallback ItemOperation;
        /// <summary>
        /// Receives the 64-bit value of each ipc_cmd_progress message exactly as the worker sent
        /// it; no scaling or accumulation happens here.
        /// </summary>
        public event ProgressCallback Progress;

        /// <summary>
        /// Uses no configuration directory and the shared global pool, so every worker command that
        /// carries configDir receives null.
        /// </summary>
        public SvnClient() : this(configDir: null, WorkerProcessPool.GlobalPool)
        {
        }

        /// <summary>
        /// configDir is made absolute once here, against the current directory at construction
        /// time. Later changes of the current directory therefore do not move it, and a null value
        /// stays null. The pool is stored without a null check; a null pool fails on the first
        /// operation.
        /// </summary>
        public SvnClient(string configDir, WorkerProcessPool workerProcessPool)
        {
            this.workerProcessPool = workerProcessPool;

            if (configDir != null)
                this.configDir = Path.GetFullPath(configDir);
        }

        /// <summary>
        /// Does nothing. The client keeps no worker between calls, since each operation acquires
        /// and disposes its own handle, and a RemoteSession owns the handle it was given.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Produces the handle value written by WriteHandle in every cancellable command. For a
        /// token that cannot be cancelled, such as CancellationToken.None or default, it returns
        /// IntPtr.Zero and never touches WaitHandle. Touching WaitHandle would create the token's
        /// underlying event.
        /// </summary>
        private static IntPtr DuplicateCancelHandle(CancellationToken cancellationToken, WorkerProcess worker)
        {
            var duplicatedHandle = IntPtr.Zero;

            if (cancellationToken.CanBeCanceled)
            {
                duplicatedHandle = worker.DuplicateHandle(cancellationToken.WaitHandle.SafeWaitHandle);
            }

            return duplicatedHandle;
        }

        /// <summary>
        /// Reads the trailing integer of a success payload. Any value other than
        /// IpcSuccessTerminator raises UnknownIpcCodeException carrying that value, which signals
        /// that the reader and the worker disagree on the payload layout.
        /// </summary>
        private static void ReadAndCheckSuccessTerminator(WorkerProcess worker)
        {
            var successCode = worker.ReadInt32();
            if (successCode != IpcSuccessTerminator)
                throw new UnknownIpcCodeException(successCode);
        }

        /// <summary>
        /// True only when GetPathState reports Versioned. A working copy that needs an upgrade
        /// gives false, and any other worker error is thrown.
        /// </summary>
        public bool IsVersionedPath(string path)
        {
            var obtainedPathState = GetPathState(path);
            return obtainedPathState == PathState.Versioned;
        }

        /// <summary>
        /// Asks the worker whether a path is versioned and turns two worker errors into states
        /// instead of exceptions. The exception is stored rather than thrown inside the loop, so
        /// the handle is released and disposed before the result is classified.
        /// </summary>
        public PathState GetPathState(string path)
        {
            Exception receivedException = null;
            var isVersioned = false;
            var resultingPathState = PathState.Unversioned;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                var worker = workerHandle.Obj;
                // Normalized after the worker is acquired, so an invalid path throws from inside
                // the using block and the handle is still disposed.
                path = Path.GetFullPath(path);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_check_path);
                worker.WriteString(path);
                worker.Flush();
                // Loops because notifications and authentication prompts may arrive before the
                // final success or error code.
                while (true)
                {
                    int response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        // The single boolean payload comes before the terminator.
                        isVersioned = worker.ReadBool();

                        ReadAndCheckSuccessTerminator(worker);

                        break;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        receivedException = worker.ReadException();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }

                workerHandle.Release();
            }

            // Example: an unversioned-path error gives Unversioned, an SvnException with
            // WC_UPGRADE_REQUIRED gives UpgradeRequired, any other error is thrown, and a success
            // with false also gives Unversioned.
            if (receivedException != null && receivedException.IsSvnUnversionedError())
            {
                resultingPathState = PathState.Unversioned;
            }
            else if (receivedException != null && IsUpgradeRequiredError(receivedException))
            {
                resultingPathState = PathState.UpgradeRequired;
            }
            else if (receivedException != null)
            {
                throw receivedException;
            }
            else
            {
                resultingPathState = (isVersioned ? PathState.Versioned : PathState.Unversioned);
            }

            return resultingPathState;
        }

        /// <summary>
        /// Only an SvnException whose ErrorCode is WC_UPGRADE_REQUIRED counts. Exceptions of any
        /// other type give false, even if their message describes the same condition.
        /// </summary>
        private bool IsUpgradeRequiredError(Exception ex)
        {
            if (ex is SvnException svnException)
            {
                return svnException.ErrorCode == ErrorCode.WC_UPGRADE_REQUIRED;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches the repository root URL, repository UUID and the path's own URL in one round
        /// trip. The three strings are read in exactly that order, so the worker's write order must
        /// match.
        /// </summary>
        public SvnPathUrls GetPathUrls(string path)
        {
            WorkerProcess worker;

            int response;
            string uuid;
            string rootUrl;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                path = Path.GetFullPath(path);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_get_path_urls);
                worker.WriteString(path);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        rootUrl = worker.ReadString();
                        uuid = worker.ReadString();

                        var repoRoot = new RepositoryRootInfo(rootUrl, uuid);
                        var urls = worker.ReadString();

                        ReadAndCheckSuccessTerminator(worker);

                        // Released explicitly before the return inside the using block; the using
                        // block then disposes the handle.
                        workerProcessHandle.Release();

                        return new SvnPathUrls(repoRoot, urls);
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Thin wrapper over GetPathUrls. Calling it together with GetRepositoryRoot costs two
        /// worker round trips, and calling GetPathUrls once costs one.
        /// </summary>
        public string GetURL(string path)
        {
            var pathUrls = GetPathUrls(path);
            return pathUrls.Url;
        }

        /// <summary>
        /// Same round trip as GetURL, keeping only the root URL and UUID pair.
        /// </summary>
        public RepositoryRootInfo GetRepositoryRoot(string path)
        {
            var pathUrls = GetPathUrls(path);
            return pathUrls.RepoRoot;
        }

        /// <summary>
        /// Streams status records to callback while the worker walks the tree. The callback runs on
        /// the calling thread for each record before the next response is read, so a slow callback
        /// keeps the worker busy. The write order of the arguments after the command code is part
        /// of the protocol.
        /// </summary>
        public void GetStatus(string path, SvnDepth depth, bool getAll, bool noIgnore, bool ignoreExternals, GetStatusCallback callback, CancellationToken cancellationToken)
        {
            Exception receivedException = null;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    // The cancel handle is obtained before anything is written, because it goes
                    // out right after configDir.
                    IntPtr cancelHandle = DuplicateCancelHandle(cancellationToken, worker);

                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_status);
                    worker.WriteString(configDir);
                    worker.WriteHandle(cancelHandle);
                    worker.WriteString(path);
                    worker.WriteInt32((int)depth);
                    worker.WriteBool(getAll);
                    worker.WriteBool(noIgnore);
                    worker.WriteBool(ignoreExternals);
                    worker.Flush();

                    // Ends on success or error. IpcStatusItem records and any
                    // DefaultResponseHandler traffic may be interleaved in any number before that.
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                            break;
                        }
                        else if (response == IpcStatusItem)
                        {
                            // Reads the sixteen fields of one record in wire order. Adding,
                            // removing or reordering a read here misaligns every later message on
                            // this worker.
                            var resultingPath = worker.ReadString();
                            int nodeKindInt = worker.ReadInt32();
                            int pathKindInt = worker.ReadInt32();
                            int statusKindInt = worker.ReadInt32();
                            int reposStatusKindInt = worker.ReadInt32();
                            int textStatusKindInt = worker.ReadInt32();
                            int propStatusKindInt = worker.ReadInt32();
                            int moveStatusKindInt = worker.ReadInt32();
                            var modifiedChecksumText = worker.ReadString();
                            var readonlyState = worker.ReadBool();
                            int revisionNumber = worker.ReadInt32();
                            bool didHaveProps = worker.ReadBool();
                            string lockOwner = worker.ReadString();
                            int lockOperationId = worker.ReadInt32();
                            bool textConflict = worker.ReadBool();
                            bool propConflict = worker.ReadBool();
                            bool treeConflict = worker.ReadBool();

                            // The three conflict booleans combine into flags. Example: text true,
                            // prop false, tree true gives Text | Tree; all false leaves None.
                            ConflictKind conflictKind = ConflictKind.None;
                            if (textConflict)
                                conflictKind |= ConflictKind.Text;
                            if (propConflict)
                                conflictKind |= ConflictKind.Prop;
                            if (treeConflict)
                                conflictKind |= ConflictKind.Tree;

                            var status = new Status(
                                ParseSvnNodeKind(nodeKindInt), ParseSvnNodeKind(pathKindInt),
                                ParseWcStatusKind(statusKindInt), ParseWcStatusKind(reposStatusKindInt),
                                ParseWcStatusKind(textStatusKindInt), ParseWcStatusKind(propStatusKindInt),
                                ParseWcStatusKind(moveStatusKindInt),
                                modifiedChecksumText, readonlyState, revisionNumber, didHaveProps,
                                lockOwner, lockOperationId, conflictKind);

                            // Records are delivered one at a time as they arrive; nothing is
                            // collected or sorted here.
                            callback(resultingPath, status);
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, cancellationToken);
                        }
                    }

                    workerHandle.Release();
                }
            }

            // An unversioned-path error ends the call quietly. Records already handed to the
            // callback stay delivered, and every other error is thrown.
            if (receivedException != null && receivedException.IsSvnUnversionedError())
            {
                return;
            }
            else if (receivedException != null)
            {
                throw receivedException;
            }
        }

        /// <summary>
        /// Returns the value held by SvnLibraryVersionInfo without contacting a worker.
        /// </summary>
        public static SvnVersion GetLibraryVersion()
        {
            return SvnLibraryVersionInfo.Version;
        }

        /// <summary>
        /// Returns a constant string literal and does not contact a worker; it is not built from
        /// GetLibraryVersion.
        /// </summary>
        public static string GetLibraryVersionString()
        {
            return "1.15.0 (r1937767)";
        }

        /// <summary>
        /// Schedules a path for addition. recursive and addParents are passed straight through, and
        /// an error is thrown only after the handle has been released and disposed.
        /// </summary>
        public void AddNode(string path, bool recursive, bool addParents)
        {
            Exception receivedException = null;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_add);
                    worker.WriteString(configDir);
                    worker.WriteString(path);
                    worker.WriteBool(recursive);
                    worker.WriteBool(addParents);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                            break;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, CancellationToken.None);
                        }
                    }

                    workerHandle.Release();
                }
            }

            if (receivedException != null)
            {
                throw receivedException;
            }
        }

        /// <summary>
        /// Answers locally without contacting a worker and returns true for every path.
        /// </summary>
        public bool CanAddNode(string path, out string reason)
        {
            reason = "";
            return true;
        }

        /// <summary>
        /// Copies one working-copy node to another location. Both paths are made absolute before
        /// being sent.
        /// </summary>
        public void CopyNode(string src, string dst)
        {
            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    src = Path.GetFullPath(src);
                    dst = Path.GetFullPath(dst);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_copy);
                    worker.WriteString(configDir);
                    worker.WriteString(src);
                    worker.WriteString(dst);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            // Released before throwing from inside the loop; leaving the using
                            // block then disposes the handle.
                            var receivedException = worker.ReadException();
                            workerHandle.Release();
                            throw receivedException;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, CancellationToken.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Result of a copy or move check: the ability code plus the worker's explanatory text,
        /// passed back to the caller through the out parameter of the Can* methods.
        /// </summary>
        public class CopyMoveStatus
        {
            public CopyMoveAbility Ability;
            public string Reason;
            public CopyMoveStatus(CopyMoveAbility ability, string reason)
            {
                this.Ability = ability;
                this.Reason = reason;
            }
        }

        /// <summary>
        /// Values are cast directly from an integer sent by the worker, so declaration order fixes
        /// the wire values: Ok is 0, SourceConflicted 1, DestinationMissing 2 and
        /// SourceMixedRevisionSubtree 3. Reordering members changes the meaning of replies.
        /// </summary>
        public enum CopyMoveAbility
        {
            Ok,
            SourceConflicted,
            DestinationMissing,
            SourceMixedRevisionSubtree
        }

        /// <summary>
        /// Shared round trip behind CanCopyFile, CanRenameFile and CanRenameDir; isMove is the only
        /// argument that differs between copy and rename. The integer reply is cast without
        /// validation, so callers check the value themselves.
        /// </summary>
        private CopyMoveAbility CheckCopyMoveAbility(string src, string dst, bool isMove, out string reason)
        {
            WorkerProcess worker;

            int response;
            CopyMoveAbility answer;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                {
                    worker = workerProcessHandle.Obj;

                    src = Path.GetFullPath(src);
                    dst = Path.GetFullPath(dst);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_can_copymove);
                    worker.WriteString(configDir);
                    worker.WriteString(src);
                    worker.WriteString(dst);
                    worker.WriteBool(isMove);

                    worker.Flush();
                    while (true)
                    {
                        response = worker.ReadInt32();

                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            // The ability code is read before the reason string, matching the
                            // worker's write order.
                            answer = (CopyMoveAbility)worker.ReadInt32();
                            reason = worker.ReadString();

                            ReadAndCheckSuccessTerminator(worker);

                            workerProcessHandle.Release();

                            return answer;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            var receivedException = worker.ReadException();
                            workerProcessHandle.Release();
                            throw receivedException;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, CancellationToken.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copy check with isMove false. Ok gives true, and DestinationMissing or SourceConflicted
        /// gives false. Any other value, including SourceMixedRevisionSubtree, reaches the throw.
        /// </summary>
        public bool CanCopyFile(string src, string dst, out CopyMoveStatus status)
        {
            string reason;
            var ability = CheckCopyMoveAbility(src, dst, false, out reason);

            status = new CopyMoveStatus(ability, reason);
            if (ability == CopyMoveAbility.Ok)
            {
                return true;
            }
            else if (ability == CopyMoveAbility.DestinationMissing || ability == CopyMoveAbility.SourceConflicted)
            {
                return false;
            }
            else
            {
                throw new Exception(string.Format("Unknown response code from IpcCommand.ipc_cmd_can_copymove request: {0}", (int)ability));
            }
        }

        /// <summary>
        /// Same mapping as CanCopyFile but with isMove true, so the worker evaluates the request as
        /// a move.
        /// </summary>
        public bool CanRenameFile(string src, string dst, out CopyMoveStatus status)
        {
            string reason;
            var ability = CheckCopyMoveAbility(src, dst, true, out reason);

            status = new CopyMoveStatus(ability, reason);
            if (ability == CopyMoveAbility.Ok)
            {
                return true;
            }
            else if (ability == CopyMoveAbility.DestinationMissing || ability == CopyMoveAbility.SourceConflicted)
            {
                return false;
            }
            else
            {
                throw new Exception(string.Format("Unknown response code from IpcCommand.ipc_cmd_can_copymove request: {0}", (int)ability));
            }
        }

        /// <summary>
        /// Move check like CanRenameFile, except SourceMixedRevisionSubtree also gives false here
        /// instead of throwing. Example: a directory with mixed revisions returns false with that
        /// code in status.
        /// </summary>
        public bool CanRenameDir(string src, string dst, out CopyMoveStatus status)
        {
            string reason;
            var ability = CheckCopyMoveAbility(src, dst, true, out reason);

            status = new CopyMoveStatus(ability, reason);
            if (ability == CopyMoveAbility.Ok)
            {
                return true;
            }
            else if (ability == CopyMoveAbility.DestinationMissing || ability == CopyMoveAbility.SourceConflicted || ability == CopyMoveAbility.SourceMixedRevisionSubtree)
            {
                return false;
            }
            else
            {
                throw new Exception(string.Format("Unknown response code from IpcCommand.ipc_cmd_can_copymove request: {0}", (int)ability));
            }
        }

        /// <summary>
        /// Moves a node with ipc_cmd_move. Both paths are made absolute before being sent.
        /// </summary>
        public void RenameNode(string src, string dst)
        {
            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    src = Path.GetFullPath(src);
                    dst = Path.GetFullPath(dst);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_move);
                    worker.WriteString(configDir);
                    worker.WriteString(src);
                    worker.WriteString(dst);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();

                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            workerHandle.Release();
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            var receivedException = worker.ReadException();
                            workerHandle.Release();
                            throw receivedException;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, CancellationToken.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a node. keepLocal is passed through unchanged as the last argument.
        /// </summary>
        public void DeleteNode(string path, bool keepLocal)
        {
            Exception receivedException = null;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_delete);
                    worker.WriteString(configDir);
                    worker.WriteString(path);
                    worker.WriteBool(keepLocal);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                            break;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, CancellationToken.None);
                        }
                    }

                    workerHandle.Release();
                }
            }

            if (receivedException != null)
            {
                throw receivedException;
            }
        }

        /// <summary>
        /// Asks whether a path is ignored and writes a null ignore list. The overload below sends
        /// caller-supplied patterns in that position instead.
        /// </summary>
        public bool IsIgnoredPath(string path)
        {
            WorkerProcess worker;

            int response;
            bool isIgnored;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;

                path = Path.GetFullPath(path);
                worker.WriteInt32((int)IpcCommand.ipc_cmd_is_ignored_path);
                worker.WriteString(configDir);
                worker.WriteString(path);
                worker.WriteStringArray(null);

                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();

                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        // A single boolean payload comes before the terminator.
                        isIgnored = worker.ReadBool();
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();
                        return isIgnored;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Same request as the one-argument overload, but the caller's ignores array is written in
        /// place of null.
        /// </summary>
        public bool IsIgnoredPath(string path, string[] ignores)
        {
            WorkerProcess worker;

            int response;
            bool isIgnored;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;

                path = Path.GetFullPath(path);
                worker.WriteInt32((int)IpcCommand.ipc_cmd_is_ignored_path);
                worker.WriteString(configDir);
                worker.WriteString(path);
                worker.WriteStringArray(ignores);

                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();

                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        isIgnored = worker.ReadBool();
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();
                        return isIgnored;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the ignore patterns from configuration. It sends only the command code and
        /// configDir, so the result depends on configDir and not on any path.
        /// </summary>
        public string[] GetGlobalIgnores()
        {
            WorkerProcess worker;

            int response;
            string[] ignores;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;

                worker.WriteInt32((int)IpcCommand.ipc_cmd_get_global_ignores);
                worker.WriteString(configDir);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();

                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        ignores = worker.ReadStringArray();
                        ReadAndCheckSuccessTerminator(worker);
                        return ignores;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Sets a property on a path. name and value are written as given, after configDir and the
        /// absolute path.
        /// </summary>
        public void SetProperty(string path, string name, string value)
        {
            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_set_prop);
                    worker.WriteString(configDir);
                    worker.WriteString(path);
                    worker.WriteString(name);
                    worker.WriteString(value);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            workerHandle.Release();
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            var receivedException = worker.ReadException();
                            workerHandle.Release();
                            throw receivedException;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, CancellationToken.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one property value. configDir is not sent, only the absolute path and the property
        /// name.
        /// </summary>
        public string GetProperty(string path, string name)
        {
            WorkerProcess worker;

            int response;
            string value;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                path = Path.GetFullPath(path);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_get_prop);
                worker.WriteString(path);
                worker.WriteString(name);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();
                    if (response== (int)IpcCommand.ipc_cmd_success)
                    {
                        value = worker.ReadString();
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();
                        return value;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// True when GetProperty returns any non-null value for svn:needs-lock; the value itself is
        /// not inspected.
        /// </summary>
        public bool HasSvnNeedsLock(string path)
        {
            return GetProperty(path, "svn:needs-lock") != null;
        }

        /// <summary>
        /// Case-insensitive, culture-invariant comparison against both administrative directory
        /// names. Example: ".Svn" and "_SVN" give true, and "svn" gives false.
        /// </summary>
        public static bool IsSVNAdmDir(string dirname)
        {
            return string.Compare(dirname, ".SVN", ignoreCase: true, CultureInfo.InvariantCulture) == 0
                || string.Compare(dirname, "_SVN", ignoreCase: true, CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// ".svn" in any case always matches. "_svn" matches only while MSVN.IsAspNetHackEnabled is
        /// true, and anything else gives false.
        /// </summary>
        public static bool IsCurrentSVNAdmDir(string dirname)
        {
            if (string.Compare(dirname, ".SVN", ignoreCase: true, CultureInfo.InvariantCulture) == 0)
                return true;

            if (!MSVN.IsAspNetHackEnabled)
                return false;

            if (string.Compare(dirname, "_SVN", ignoreCase: true, CultureInfo.InvariantCulture) == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Asks the worker to classify a file. The boolean answer is held until after the handle is
        /// released, and an error is thrown only then.
        /// </summary>
        public bool IsFileBinary(string path)
        {
            Exception receivedException = null;

            bool result = false;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_is_binary_file);
                    worker.WriteString(path);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            result = worker.ReadBool();
                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                            break;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, CancellationToken.None);
                        }
                    }

                    workerHandle.Release();
                }
            }

            if (receivedException != null)
            {
                throw receivedException;
            }

            return result;
        }

        /// <summary>
        /// Returns the integer revision from the success payload; the value is not checked here.
        /// </summary>
        public int GetLastChangedRevision(string path)
        {
            WorkerProcess worker;

            int response;
            int revision;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                path = Path.GetFullPath(path);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_get_last_changed_rev);
                worker.WriteString(path);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        revision = worker.ReadInt32();
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();
                        return revision;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Checks out url into path. storePristine is written as a tristate, so null, true and
        /// false reach the worker as three distinct values. The cancellation token is also passed
        /// to authentication handlers through DefaultResponseHandler.
        /// </summary>
        public void Checkout(string url, string path, bool ignoreExternals, bool? storePristine, CancellationToken cancellationToken)
        {
            Exception receivedException = null;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    IntPtr cancelHandle = DuplicateCancelHandle(cancellationToken, worker);
                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_checkout);
                    worker.WriteString(configDir);
                    worker.WriteHandle(cancelHandle);
                    worker.WriteString(url);
                    worker.WriteString(path);
                    worker.WriteBool(ignoreExternals);
                    worker.WriteTristate(storePristine);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                            break;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, cancellationToken);
                        }
                    }

                    workerHandle.Release();
                }
            }

            if (receivedException != null)
            {
                throw receivedException;
            }
        }

        /// <summary>
        /// Passes null as compatibleVersion, which the worker receives as a null string.
        /// </summary>
        public void CreateLocalRepository(string path)
        {
            CreateLocalRepository(path, null);
        }

        /// <summary>
        /// Creates a repository on local disk at the absolute form of path. compatibleVersion is
        /// sent unchanged.
        /// </summary>
        public void CreateLocalRepository(string path, string compatibleVersion)
        {
            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_create_local_repo);
                    worker.WriteString(configDir);
                    worker.WriteString(path);
                    worker.WriteString(compatibleVersion);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            workerHandle.Release();
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            var receivedException = worker.ReadException();
                            workerHandle.Release();
                            throw receivedException;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, CancellationToken.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles every intermediate message that a command loop does not consume itself: notify,
        /// progress, simple authentication and SSL server trust. Each branch must read every field
        /// the worker sent, even when no handler is attached, so that the next ReadInt32 in the
        /// caller's loop lands on a message boundary. Any other code throws
        /// UnknownIpcCodeException, which leaves the caller's loop.
        /// </summary>
        private void DefaultResponseHandler(int resp, WorkerProcess worker, CancellationToken cancellationToken)
        {
            if (resp == (int)IpcCommand.ipc_cmd_notify)
            {
                var root_abspath = worker.ReadString();
                var abspath = worker.ReadString();
                var action = (NotifyAction)worker.ReadInt32();
                var kind = ParseSvnNodeKind(worker.ReadInt32());
                var content_state = (NotifyState)worker.ReadInt32();
                var prop_state = (NotifyState)worker.ReadInt32();
                var rev = worker.ReadInt32();
                // The optional error is read through ReadOptional, but only its Message is kept;
                // the exception itself is not thrown.
                var opt_error = worker.ReadOptional(w => w.ReadException());
                var errorMessage = opt_error?.Message;

                // The fields above are read even when nobody listens; skipping them would leave
                // them in the stream to be misread as the next response code.
                if (ItemOperation != null)
                {
                    var notification = new WcNotify(
                        root_abspath, abspath, action, kind, errorMessage, prop_state, content_state, rev);
                    ItemOperation(notification);
                }
            }
            else if (resp == (int)IpcCommand.ipc_cmd_progress)
            {
                // Read unconditionally for the same stream-alignment reason as the notify fields.
                var progress = worker.ReadInt64();
                if (Progress != null)
                {
                    Progress(progress);
                }
            }
            else if (resp == (int)IpcCommand.ipc_cmd_svn_auth_simple)
            {
                var realm = worker.ReadString();
                var user = worker.ReadString();
                var maySave = worker.ReadBool();

                // The prompt starts with the user name and save flag proposed by the worker and a
                // null password, which the handler is expected to fill in.
                var initialCreds = new SimpleCredentials(user, null, maySave);
                SimpleCredentials res;
                bool isUserAbort = false;
                // OperationCanceledException is caught separately so that a cancelled prompt
                // replies with ipc_cmd_svn_user_cancel, while a null result replies with
                // ipc_cmd_svn_user_abort.
                try
                {
                    res = DoSimpleAuth(realm, initialCreds, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    res = null;
                    isUserAbort = true;
                }

                if (res == null)
                {
                    if (isUserAbort)
                    {
                        worker.WriteInt32((int)IpcCommand.ipc_cmd_svn_user_cancel);
                    }
                    else
                    {
                        worker.WriteInt32((int)IpcCommand.ipc_cmd_svn_user_abort);
                    }
                }
                else
                {
                    // The accept reply writes user, password and the save flag in this order after
                    // the accept code.
                    worker.WriteInt32((int)IpcCommand.ipc_cmd_svn_user_accept);
                    worker.WriteString(res.User);
                    worker.WriteString(res.Pass);
                    worker.WriteBool(res.MaySave);
                }
                // Sends the reply before control returns to the caller's loop, which then blocks
                // on the next ReadInt32.
                worker.Flush();
            }
            else if (resp == (int)IpcCommand.ipc_cmd_svn_auth_ssl_server_trust)
            {
                // Nine fields in wire order: realm, six certificate strings, the failure bit mask
                // and the save flag.
                var realm = worker.ReadString();
                var hostname = worker.ReadString();
                var fingerprint = worker.ReadString();
                var validFrom = worker.ReadString();
                var validUntil = worker.ReadString();
                var issuerDName = worker.ReadString();
                var certAscii = worker.ReadString();
                var failures = worker.ReadInt32();
                var maySave = worker.ReadBool();

                var certInfo = new SSLServerCertInfo(hostname, fingerprint, validFrom, validUntil, issuerDName, certAscii);
                // The integer from the worker becomes SSLAuthFailures flags. The handler's
                // returned Failures value is written back as an unsigned integer, so the handler
                // decides which failures to accept.
                var initialCreds = new SSLServerTrustCredentials((SSLAuthFailures)failures, maySave);

                SSLServerTrustCredentials res;
                bool isUserAbort = false;
                try
                {
                    res = FireAuthSSLServerTrust(realm, certInfo, initialCreds, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    res = null;
                    isUserAbort = true;
                }

                if (res == null)
                {
                    if (isUserAbort)
                    {
                        worker.WriteInt32((int)IpcCommand.ipc_cmd_svn_user_cancel);
                    }
                    else
                    {
                        worker.WriteInt32((int)IpcCommand.ipc_cmd_svn_user_abort);
                    }
                }
                else
                {
                    // The accept reply for trust writes only the save flag and the failure mask,
                    // in that order.
                    worker.WriteInt32((int)IpcCommand.ipc_cmd_svn_user_accept);
                    worker.WriteBool(res.MaySave);
                    worker.WriteUInt32((uint)res.Failures);
                }
                worker.Flush();
            }
            else
            {
                throw new UnknownIpcCodeException(resp);
            }
        }

        /// <summary>
        /// Switches path to url at revNum and returns the revision integer reported by the worker.
        /// The url is sent as given, and only path is made absolute.
        /// </summary>
        public int Switch(string path, string url, int revNum, CancellationToken cancellationToken)
        {
            WorkerProcess worker;

            IntPtr cancelHandle;
            int response;
            int revision;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                cancelHandle = DuplicateCancelHandle(cancellationToken, worker);
                path = Path.GetFullPath(path);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_switch);
                worker.WriteString(configDir);
                worker.WriteHandle(cancelHandle);
                worker.WriteString(path);
                worker.WriteString(url);
                worker.WriteInt32(revNum);

                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();

                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        revision = worker.ReadInt32();

                        ReadAndCheckSuccessTerminator(worker);

                        workerProcessHandle.Release();

                        return revision;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Passes a null log message to the three-argument overload.
        /// </summary>
        public void MkDir(string[] urls, CancellationToken cancellationToken)
        {
            MkDir(urls, null, cancellationToken);
        }

        /// <summary>
        /// Creates directories at the given URLs. The strings are sent unchanged as one array, not
        /// made absolute, followed by the possibly null message.
        /// </summary>
        public void MkDir(string[] urls, string message, CancellationToken cancellationToken)
        {
            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    IntPtr cancelHandle = DuplicateCancelHandle(cancellationToken, worker);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_mkdir);
                    worker.WriteString(configDir);
                    worker.WriteHandle(cancelHandle);
                    worker.WriteStringArray(urls);
                    worker.WriteString(message);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            workerHandle.Release();
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            var receivedException = worker.ReadException();
                            workerHandle.Release();
                            throw receivedException;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, cancellationToken);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no SimpleAuth handler attached it returns null, which DefaultResponseHandler turns
        /// into an abort reply.
        /// </summary>
        private SimpleCredentials DoSimpleAuth(string realm, SimpleCredentials initialCreds, CancellationToken cancellationToken)
        {
            if (SimpleAuth == null)
            {
                return null;
            }
            return SimpleAuth(realm, initialCreds, cancellationToken);
        }

        /// <summary>
        /// With no AuthSSLServerTrust handler attached it returns null, so the certificate is
        /// answered with an abort reply.
        /// </summary>
        private SSLServerTrustCredentials FireAuthSSLServerTrust(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds, CancellationToken cancellationToken)
        {
            if (AuthSSLServerTrust == null)
            {
                return null;
            }
            return AuthSSLServerTrust(realm, certInfo, initialCreds, cancellationToken);
        }

        /// <summary>
        /// Local result of GetPathState; these values are never written to or read from a worker.
        /// </summary>
        public enum PathState
        {
            Versioned,
            Unversioned,
            UpgradeRequired
        }

        /// <summary>
        /// Local result of CheckRepoPath, derived from a node kind and a has-children flag.
        /// </summary>
        public enum PathStatus
        {
            NotFound,
            File,
            EmptyFolder,
            FilledFolder
        }

        /// <summary>
        /// Looks up a repository path and reduces the answer to four states. path is sent
        /// unchanged, without GetFullPath, unlike the working-copy calls.
        /// </summary>
        public PathStatus CheckRepoPath(string path, CancellationToken cancellationToken = default(CancellationToken))
        {
            Exception receivedException = null;

            PathStatus pathStatus = PathStatus.NotFound;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    IntPtr cancelHandle = DuplicateCancelHandle(cancellationToken, worker);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_check_repo_path);
                    worker.WriteString(configDir);
                    worker.WriteHandle(cancelHandle);
                    worker.WriteString(path);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            var nodeKind = ParseSvnNodeKind(worker.ReadInt32());
                            var hasChildren = worker.ReadBool();

                            // Example: kind 0 or Unknown gives NotFound, File gives File, and Dir
                            // gives FilledFolder or EmptyFolder depending on hasChildren. Any
                            // other kind keeps the NotFound set at the start.
                            if (nodeKind == 0 || nodeKind == SvnNodeKind.Unknown)
                            {
                                pathStatus = PathStatus.NotFound;
                            }
                            else if (nodeKind == SvnNodeKind.File)
                            {
                                pathStatus = PathStatus.File;
                            }
                            else if (nodeKind == SvnNodeKind.Dir)
                            {
                                if (hasChildren)
                                    pathStatus = PathStatus.FilledFolder;
                                else
                                    pathStatus = PathStatus.EmptyFolder;
                            }

                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                            break;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, cancellationToken);
                        }
                    }

                    workerHandle.Release();
                }
            }

            if (receivedException != null)
            {
                throw receivedException;
            }

            return pathStatus;
        }

        /// <summary>
        /// Reads the base text of a file and returns it fully buffered in memory. The worker sends
        /// it as a sequence of ipc_cmd_data chunks ending in a success code, so large files occupy
        /// memory in full before the caller sees any byte.
        /// </summary>
        public Stream GetTextBase(string path, bool expandKeywords, bool allowHydrate = true, CancellationToken cancellationToken = default(CancellationToken))
        {
            WorkerProcess worker;

            IntPtr cancelHandle;

            MemoryStream ms;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                path = Path.GetFullPath(path);

                cancelHandle = DuplicateCancelHandle(cancellationToken, worker);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_cat);
                worker.WriteString(configDir);
                worker.WriteHandle(cancelHandle);
                worker.WriteString(path);
                worker.WriteBool(expandKeywords);
                worker.WriteBool(allowHydrate);
                worker.Flush();
                // The buffer is created after the request is flushed and grows with each chunk.
                ms = new MemoryStream();
                while (true)
                {
                    int response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        ReadAndCheckSuccessTerminator(worker);
                        break;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_data)
                    {
                        // Each chunk is a length followed by that many bytes.
                        var sz = worker.ReadInt32();
                        var buffer = worker.ReadBytes(sz);

                        // Example: chunks of 3 and 5 bytes leave an 8-byte stream positioned at 8
                        // before the rewind below.
                        ms.Write(buffer, 0, sz);
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, cancellationToken);
                    }
                }

                workerProcessHandle.Release();
            }

            // Rewound so the caller reads from the first byte; the stream is returned open and the
            // caller owns it.
            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }

        /// <summary>
        /// prop is a property value, not a path, so it is sent without GetFullPath. The worker
        /// answers with a string array.
        /// </summary>
        public string[] GetKeywords(string prop)
        {
            WorkerProcess worker;

            int response;
            string[] keywords;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;

                worker.WriteInt32((int)IpcCommand.ipc_cmd_get_keywords);
                worker.WriteString(prop);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        keywords = worker.ReadStringArray();
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();
                        return keywords;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the EOL string, keyword dictionary and expand flag for a path, read in that
        /// order, and packs them into TranslationParams for TranslateStrings.
        /// </summary>
        public TranslationParams GetTranslateStringsParams(string path)
        {
            WorkerProcess worker;

            int response;
            string eol;
            Dictionary<string, string> keywords;
            bool expand;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                path = Path.GetFullPath(path);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_get_translate_args);
                worker.WriteString(path);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        expand = true;

                        eol = worker.ReadString();
                        keywords = worker.ReadStringDictionary();
                        expand = worker.ReadBool();

                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();

                        return new TranslationParams(eol, keywords, expand);
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Translates a list of strings using a worker session of three phases. translate_prepare
        /// sends the settings with no reply. Then each string gets a translate request and one
        /// reply. translate_finish ends with a success or error code. When translationParams says
        /// no translation is required, the input list itself is returned without a copy.
        /// </summary>
        public IReadOnlyList<string> TranslateStrings(IReadOnlyList<string> text, bool expand, TranslationParams translationParams)
        {
            if (!translationParams.TranslationRequired)
                return text;

            Exception receivedException = null;

            // One slot per input string, filled in order. After an error the remaining slots stay
            // null, but the result is not returned in that case.
            var result = new string[text.Count];

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                {
                    WorkerProcess worker = workerProcessHandle.Obj;

                    // No response is read for the prepare step. With an empty text list, the next
                    // message after it is translate_finish.
                    worker.WriteInt32((int)IpcCommand.ipc_cmd_translate_prepare);
                    worker.WriteBool(expand);
                    worker.WriteString(translationParams.Eol);
                    worker.WriteStringDictionary(translationParams.Keywords);

                    worker.Flush();

                    // One write, flush and read per string, so n strings cost n round trips.
                    // Example: three lines give three translate requests, then one finish.
                    for (int i = 0; i < text.Count; i++)
                    {
                        worker.WriteInt32((int)IpcCommand.ipc_cmd_translate);
                        worker.WriteString(text[i]);
                        worker.Flush();

                        var response = worker.ReadInt32();

                        if (response == IpcTranslatedString)
                        {
                            result[i] = worker.ReadString();
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            // An error stops the loop and skips the finish step. The exception is
                            // thrown after the handle is released.
                            receivedException = worker.ReadException();
                            break;
                        }
                        else
                        {
                            // Any other code throws at once from inside the using block, so the
                            // handle is disposed without the Release call below.
                            throw new UnknownIpcCodeException(response);
                        }
                    }

                    // The finish step runs only when every string was translated.
                    if (receivedException == null)
                    {
                        worker.WriteInt32((int)IpcCommand.ipc_cmd_translate_finish);
                        worker.Flush();

                        var response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);

                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                        }
                        else
                        {
                            throw new UnknownIpcCodeException(response);
                        }
                    }

                    workerProcessHandle.Release();
                }
            }

            if (receivedException != null)
                throw receivedException;

            return result;
        }

        /// <summary>
        /// Builds a dictionary that maps each keyword to an empty string and translates with no
        /// EOL, with expand false. Example: ["Id","Rev"] becomes {Id: "", Rev: ""}. A repeated
        /// keyword makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public IReadOnlyList<string> CollapseKeywords(IReadOnlyList<string> text, string[] keywords)
        {
            var emptyKeywordValues = new Dictionary<string, string>(keywords.Length);
            for (int i = 0; i < keywords.Length; i++)
            {
                emptyKeywordValues.Add(keywords[i], string.Empty);
            }

            return TranslateStrings(text, false, new TranslationParams(null, emptyKeywordValues, true));
        }

        /// <summary>
        /// Classification returned by GetEolStyleFromValue; Unknown covers any value not recognized
        /// there.
        /// </summary>
        public enum EolStyle
        {
            Unknown,
            None,
            Native,
            Fixed
        }

        /// <summary>
        /// Pairs an EOL style with the concrete line-ending string, which is null for None and
        /// Unknown.
        /// </summary>
        public class EolInfo
        {
            public EolStyle Style;
            public string Eol;

            public EolInfo(EolStyle style, string eol)
            {
                this.Style = style;
                this.Eol = eol;
            }
        }

        /// <summary>
        /// Maps an eol-style property value using exact, case-sensitive comparisons. Example: null
        /// gives None, "native" gives Native with CRLF, "LF" gives Fixed with "\n", and "lf" gives
        /// Unknown because the comparison is ordinal.
        /// </summary>
        public static EolInfo GetEolStyleFromValue(string val)
        {
            if (val == null)
            {
                return new EolInfo(EolStyle.None, null);
            }

            if (val == "native")
            {
                return new EolInfo(EolStyle.Native, "\r\n");
            }
            else if (val == "LF")
            {
                return new EolInfo(EolStyle.Fixed, "\n");
            }
            else if (val == "CR")
            {
                return new EolInfo(EolStyle.Fixed, "\r");
            }
            else if (val == "CRLF")
            {
                return new EolInfo(EolStyle.Fixed, "\r\n");
            }
            else
            {
                return new EolInfo(EolStyle.Unknown, null);
            }
        }

        /// <summary>
        /// Upgrades the working copy at the absolute form of path. Notifications and prompts are
        /// handled with the caller's token, and an error is thrown after the handle is released.
        /// </summary>
        public void UpgradeWc(string path, CancellationToken cancellationToken)
        {
            Exception receivedException = null;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    IntPtr cancelHandle = DuplicateCancelHandle(cancellationToken, worker);
                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_upgrade);
                    worker.WriteString(configDir);
                    worker.WriteHandle(cancelHandle);
                    worker.WriteString(path);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                            break;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, cancellationToken);
                        }
                    }

                    workerHandle.Release();
                }
            }

            if (receivedException != null)
            {
                throw receivedException;
            }
        }

        /// <summary>
        /// Sends the crash code as an integer with no configDir or path and waits for the usual
        /// success or error reply.
        /// </summary>
        public void CrashTest(CrashCode code)
        {
            Exception receivedException = null;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_crash_test);
                    worker.WriteInt32((int)code);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                            break;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, CancellationToken.None);
                        }
                    }

                    workerHandle.Release();
                }
            }

            if (receivedException != null)
            {
                throw receivedException;
            }
        }

        /// <summary>
        /// Reverts several paths in one request. The array is written exactly as given, without
        /// GetFullPath, unlike Update, so relative entries reach the worker unchanged.
        /// </summary>
        public void Revert(string[] fullNormalizedPaths, bool recursive, CancellationToken cancellationToken)
        {
            Exception receivedException = null;

            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    IntPtr cancelHandle = DuplicateCancelHandle(cancellationToken, worker);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_revert);
                    worker.WriteString(configDir);
                    worker.WriteHandle(cancelHandle);
                    worker.WriteStringArray(fullNormalizedPaths);
                    worker.WriteBool(recursive);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            receivedException = worker.ReadException();
                            break;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, cancellationToken);
                        }
                    }

                    workerHandle.Release();
                }
            }

            if (receivedException != null)
            {
                throw receivedException;
            }
        }

        /// <summary>
        /// Reads text conflict details through ReadOptional with ReadTextConflictInformation as the
        /// reader, so the field layout of the payload lives in that helper.
        /// </summary>
        public TextConflictInformation GetTextConflictInformation(string path)
        {
            WorkerProcess worker;

            int response;
            TextConflictInformation result;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                path = Path.GetFullPath(path);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_text_conflict_details);
                worker.WriteString(configDir);
                worker.WriteString(path);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();

                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        result = worker.ReadOptional(ReadTextConflictInformation);
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();
                        return result;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a text conflict using the file at mergedPath. Both paths are made absolute, and
        /// the worker's boolean answer is returned.
        /// </summary>
        public bool ResolveTextConflict(string nodePath, string mergedPath)
        {
            WorkerProcess worker;

            int response;
            bool result;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                nodePath = Path.GetFullPath(nodePath);
                mergedPath = Path.GetFullPath(mergedPath);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_resolve_text_conflict);
                worker.WriteString(configDir);
                worker.WriteString(nodePath);
                worker.WriteString(mergedPath);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();

                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        result = worker.ReadBool();
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();
                        return result;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a remote session that keeps its worker after this method returns. The handle is
        /// not in a using block because ownership passes to the RemoteSession on success. Any
        /// exception, including one from an event handler inside DefaultResponseHandler, reaches
        /// the catch, which disposes the handle before rethrowing.
        /// </summary>
        public RemoteSession OpenRemoteSession(string url)
        {
            var workerProcessHandle = workerProcessPool.Acquire();

            try
            {
                WorkerProcess worker = workerProcessHandle.Obj;

                worker.WriteInt32((int)IpcCommand.ipc_cmd_open_session);
                worker.WriteString(configDir);
                worker.WriteString(url);
                worker.Flush();

                while (true)
                {
                    var response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        // The UUID comes before the root URL here, the reverse of the order
                        // GetPathUrls reads them in.
                        var uuid = worker.ReadString();
                        var rootUrl = worker.ReadString();

                        return new RemoteSession(workerProcessHandle, uuid, rootUrl);
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
            catch (Exception)
            {
                workerProcessHandle.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Lists entries under relpath using the session's worker instead of the pool. LockWorker
        /// and UnlockWorker bracket the exchange on both the success and error paths, and relpath
        /// is sent unchanged.
        /// </summary>
        public string[] GetDirectories(RemoteSession session, string relpath)
        {
            var worker = session.LockWorker();

            worker.WriteInt32((int)IpcCommand.ipc_cmd_get_dir);
            worker.WriteString(relpath);
            worker.Flush();
            while (true)
            {
                var response = worker.ReadInt32();
                if (response == (int)IpcCommand.ipc_cmd_success)
                {
                    var children = worker.ReadStringArray();

                    ReadAndCheckSuccessTerminator(worker);
                    session.UnlockWorker();

                    return children;
                }
                else if (response == (int)IpcCommand.ipc_cmd_error)
                {
                    var receivedException = worker.ReadException();
                    session.UnlockWorker();
                    throw receivedException;
                }
                else
                {
                    DefaultResponseHandler(response, worker, CancellationToken.None);
                }
            }
        }

        /// <summary>
        /// Commits path using the contents of contentsFile. Both paths are made absolute before a
        /// worker is acquired, so an invalid path fails without taking one from the pool.
        /// </summary>
        public CommitResult PartialCommit(string path, string contentsFile, string logMessage, CancellationToken cancellationToken)
        {
            path = Path.GetFullPath(path);
            contentsFile = Path.GetFullPath(contentsFile);

            WorkerProcess worker;

            IntPtr cancelHandle;

            int response, revision;
            string dateString;
            Exception changeListHasMixedLocalMetadata;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                cancelHandle = DuplicateCancelHandle(cancellationToken, worker);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_partial_commit);
                worker.WriteString(configDir);
                worker.WriteHandle(cancelHandle);
                worker.WriteString(path);
                worker.WriteString(contentsFile);
                worker.WriteString(logMessage);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        revision = worker.ReadInt32();
                        dateString = worker.ReadString();
                        // A non-fatal condition arrives as an optional exception inside a
                        // successful reply. It is returned within CommitResult rather than thrown,
                        // because the commit itself succeeded.
                        changeListHasMixedLocalMetadata = worker.ReadOptional(w => w.ReadException());
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();

                        return new CommitResult(revision, dateString, changeListHasMixedLocalMetadata);
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, cancellationToken);
                    }
                }

            }
        }

        /// <summary>
        /// Returns the worker's property map for the absolute path. includeInherited is passed
        /// through unchanged.
        /// </summary>
        public Dictionary<string, string> GetPropertyList(string path, bool includeInherited)
        {
            WorkerProcess worker;

            int response;
            Dictionary<string, string> result;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                path = Path.GetFullPath(path);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_get_prop_list);
                worker.WriteString(configDir);
                worker.WriteString(path);
                worker.WriteBool(includeInherited);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        result = worker.ReadStringDictionary();
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();
                        return result;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the working-copy root for a path. The reply holds the root, a lock flag and a
        /// format number, in that order.
        /// </summary>
        public WcRootInfo GetWcRoot(string path)
        {
            WorkerProcess worker;

            int response;
            string root;
            bool isLocked;
            int format;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                path = Path.GetFullPath(path);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_get_wc_root);
                worker.WriteString(configDir);
                worker.WriteString(path);
                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();

                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        root = worker.ReadString();
                        isLocked = worker.ReadBool();
                        format = worker.ReadInt32();
                        ReadAndCheckSuccessTerminator(worker);
                        workerProcessHandle.Release();

                        // A null root means no working copy was found; the method returns null
                        // after the handle has been released.
                        if (root == null)
                            return null;

                        // A negative format gives a null WcFormat, and other values go through
                        // ConvertWcFormat. Example: 31 gives Format31, -1 gives null, and 30
                        // throws.
                        var wcFormat = (format >= 0) ? (WcFormat?)ConvertWcFormat(format) : null;
                        return new WcRootInfo(root, isLocked, wcFormat);
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Sends configDir and expects the reply at once. It has no loop, so any intermediate
        /// message, such as a notification, throws UnknownIpcCodeException instead of going to
        /// DefaultResponseHandler.
        /// </summary>
        public void EnsureConfig()
        {
            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_ensure_config);
                    worker.WriteString(configDir);
                    worker.Flush();

                    int response = worker.ReadInt32();
                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        // Performs the terminator check inline, with the same meaning as
                        // ReadAndCheckSuccessTerminator.
                        int choice = worker.ReadInt32();
                        if (choice != IpcSuccessTerminator)
                        {
                            throw new UnknownIpcCodeException(choice);
                        }

                        workerHandle.Release();
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        throw new UnknownIpcCodeException(response);
                    }
                }
            }
        }

        /// <summary>
        /// Cleans up a working copy. The five option flags follow the path in the order of the
        /// parameters, and that order is part of the protocol.
        /// </summary>
        public void Cleanup(string path, bool breakLocks, bool fixTimestamps, bool clearDavCache, bool vacuumPristines, bool includeExternals, CancellationToken cancellationToken)
        {
            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    IntPtr cancelHandle = DuplicateCancelHandle(cancellationToken, worker);
                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_cleanup);
                    worker.WriteString(configDir);
                    worker.WriteHandle(cancelHandle);
                    worker.WriteString(path);
                    worker.WriteBool(breakLocks);
                    worker.WriteBool(fixTimestamps);
                    worker.WriteBool(clearDavCache);
                    worker.WriteBool(vacuumPristines);
                    worker.WriteBool(includeExternals);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            workerHandle.Release();
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            var receivedException = worker.ReadException();
                            workerHandle.Release();
                            throw receivedException;
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, cancellationToken);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves conflicts under path. Tree-conflict questions are answered through
        /// treeConflictCallback when one is given.
        /// </summary>
        public void ResolveConflicts(string path, ResolveTreeConflictCallback treeConflictCallback, CancellationToken cancellationToken)
        {
            using (var workerHandle = workerProcessPool.Acquire())
            {
                {
                    var worker = workerHandle.Obj;
                    IntPtr cancelHandle = DuplicateCancelHandle(cancellationToken, worker);
                    path = Path.GetFullPath(path);

                    worker.WriteInt32((int)IpcCommand.ipc_cmd_resolve_conflict);
                    worker.WriteString(configDir);
                    worker.WriteHandle(cancelHandle);
                    worker.WriteString(path);
                    // Tells the worker whether tree-conflict questions can be answered at all.
                    worker.WriteBool(treeConflictCallback != null);
                    worker.Flush();
                    while (true)
                    {
                        int response = worker.ReadInt32();
                        if (response == (int)IpcCommand.ipc_cmd_success)
                        {
                            ReadAndCheckSuccessTerminator(worker);
                            workerHandle.Release();
                            break;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_error)
                        {
                            var receivedException = worker.ReadException();
                            workerHandle.Release();
                            throw receivedException;
                        }
                        else if (response == (int)IpcCommand.ipc_cmd_resolve_tree_conflict && treeConflictCallback != null)
                        {
                            // The worker's request is cast to ConflictOption, passed to the
                            // callback, and the chosen option is written back as an integer and
                            // flushed before the next read.
                            var request = worker.ReadInt32();
                            ConflictOption resolution = treeConflictCallback((ConflictOption)request);
                            worker.WriteInt32((int)resolution);
                            worker.Flush();
                        }
                        else
                        {
                            DefaultResponseHandler(response, worker, cancellationToken);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new array of absolute paths and leaves the input array untouched. A null entry
        /// makes Path.GetFullPath throw before anything is sent.
        /// </summary>
        private static string[] GetFullPathArray(string[] paths)
        {
            var fullPaths = new string[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                fullPaths[i] = Path.GetFullPath(paths[i]);
            }
            return fullPaths;
        }

        /// <summary>
        /// Updates several paths in one request and returns the worker's integer array of resulting
        /// revisions. The arguments after the path array go out in the parameter order, and the
        /// defaults apply when the caller omits them.
        /// </summary>
        public int[] Update(string[] paths, int revNum,
            SvnDepth depth = SvnDepth.Unknown, bool depthIsSticky = false, bool ignoreExternals = false,
            bool allowUnverObstructions = false, bool addsAsModification = false, bool makeParents = false,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            WorkerProcess worker;

            IntPtr cancelHandle;
            string[] fullPaths;

            int response;
            int[] revisions;

            using (var workerProcessHandle = workerProcessPool.Acquire())
            {
                worker = workerProcessHandle.Obj;
                cancelHandle = DuplicateCancelHandle(cancellationToken, worker);
                fullPaths = GetFullPathArray(paths);

                worker.WriteInt32((int)IpcCommand.ipc_cmd_update);
                worker.WriteString(configDir);
                worker.WriteHandle(cancelHandle);
                worker.WriteStringArray(fullPaths);
                worker.WriteInt32(revNum);
                worker.WriteInt32((int)depth);
                worker.WriteBool(depthIsSticky);
                worker.WriteBool(ignoreExternals);
                worker.WriteBool(allowUnverObstructions);
                worker.WriteBool(addsAsModification);
                worker.WriteBool(makeParents);

                worker.Flush();
                while (true)
                {
                    response = worker.ReadInt32();

                    if (response == (int)IpcCommand.ipc_cmd_success)
                    {
                        revisions = worker.ReadInt32Array();

                        ReadAndCheckSuccessTerminator(worker);

                        workerProcessHandle.Release();

                        return revisions;
                    }
                    else if (response == (int)IpcCommand.ipc_cmd_error)
                    {
                        var receivedException = worker.ReadException();
                        workerProcessHandle.Release();
                        throw receivedException;
                    }
                    else
                    {
                        DefaultResponseHandler(response, worker, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Plain cast with no range check, so an integer outside the enum still produces a
        /// WcStatusKind value.
        /// </summary>
        private WcStatusKind ParseWcStatusKind(int svnStatusKind)
        {
            return (WcStatusKind)svnStatusKind;
        }

        /// <summary>
        /// Plain cast with no range check; CheckRepoPath compares the result against 0 and Unknown.
        /// </summary>
        private SvnNodeKind ParseSvnNodeKind(int svnNodeKind)
        {
            return (SvnNodeKind)svnNodeKind;
        }

        /// <summary>
        /// Reads a URL and a peg revision, in that order, for one side of a conflict.
        /// </summary>
        private static ConflictVersion ReadConflictVersion(WorkerProcess worker)
        {
            var repos_url = worker.ReadString();
            var peg_rev = worker.ReadInt32();

            return new ConflictVersion(repos_url, peg_rev);
        }

        /// <summary>
        /// Reads six fields in wire order; the second and fourth are optional ConflictVersion
        /// values read through ReadOptional.
        /// </summary>
        private static TextConflictInformation ReadTextConflictInformation(WorkerProcess worker)
        {
            var full_path = worker.ReadString();
            var contents = worker.ReadOptional(ReadConflictVersion);
            var their_old = worker.ReadString();
            var their_old_path = worker.ReadOptional(ReadConflictVersion);
            var my = worker.ReadString();
            var their = worker.ReadString();

            return new TextConflictInformation(full_path, contents, their_old, their_old_path, my, their);
        }

        /// <summary>
        /// Maps the worker's numeric working-copy format. Only 31 and 32 are recognized, and any
        /// other non-negative value throws; GetWcRoot handles negative values before calling this.
        /// </summary>
        private static WcFormat ConvertWcFormat(int format)
        {
            switch (format)
            {
                case 31:
                    return WcFormat.Format31;

                case 32:
                    return WcFormat.Format32;

                default:
                    throw new Exception(string.Format("Unexpected working copy format value '{0}' was received from the worker process.", format));
            }
        }
    }
}
