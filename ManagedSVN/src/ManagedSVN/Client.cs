/*
 * Wraps a Subversion client session in which every operation borrows a helper process from
 * WorkerProcessPool.GlobalPool, writes a request code and its arguments, flushes, and reads reply
 * codes until a success (0) or an error (2) arrives. Other codes go through
 * DefaultResponseHandler. It turns notifications and progress into the ItemOperation and Progress
 * events, and it answers login and certificate-trust prompts by calling the SimpleAuth and
 * AuthSSLServerTrust subscribers and writing their answer back. Errors read from the worker are
 * held until the pool handle has been disposed and only then thrown. The only per-instance state
 * is the config directory and the four delegate fields; GetDirectories borrows its worker from a
 * RemoteSession instead of the pool.
 */
using System;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using PriveLix.Utils;

namespace ManagedSVN
{
    /// <summary>
    /// Represents a session with the Subversion client libraries.
    /// </summary>
    public class Client : IDisposable
    {
        /// <summary>
        /// Pairs a CopyMoveAbility verdict with a reason string. The constructor stores both values
        /// as given with no checks, so a null reason is kept as null, and both fields stay publicly
        /// writable afterwards.
        /// </summary>
        public class CopyMoveStatus
        {
            public CopyMoveStatus(CopyMoveAbility ability, string reason)
            {
                Ability = ability;
                Reason = reason;
            }

            public CopyMoveAbility Ability;
            public string Reason;
        };

        /// <summary>
        /// Possible verdicts on a copy or move, of which only Ok means the operation may go ahead.
        /// The members use default numbering (Ok is 0 through SourceMixedRevisionSubtree at 3), so
        /// any integer cast to this type depends on this order.
        /// </summary>
        public enum CopyMoveAbility
        {
            Ok,
            SourceConflicted,
            DestinationMissing,
            SourceMixedRevisionSubtree
        };

        /// <summary>
        /// Multicast delegates behind the public events. DefaultResponseHandler reads
        /// m_itemOperation and m_progress in the middle of a worker exchange, so subscribers run
        /// synchronously on whichever thread issued that request, while the worker waits.
        /// </summary>
        private ItemOperationCallback m_itemOperation;
        private ProgressCallback m_progress;
        /// <summary>
        /// Absolute config directory, or null when none was given. It never changes after
        /// construction and is written as an argument of most requests.
        /// </summary>
        private string m_configDir;
        /// <summary>
        /// Answer providers for the worker's login and certificate prompts. DoSimpleAuth and
        /// FireAuthSSLServerTrust fall back to default credential objects when these are null.
        /// </summary>
        private SimpleAuthCallback m_simpleAuth;
        private AuthSSLServerTrustCallback m_authSSLServerTrust;

        /// <summary>
        /// Invoked on SVN client events.
        /// </summary>
        public event ItemOperationCallback ItemOperation
        {
            // Synchronized locks on this instance, so an add and a remove on different threads
            // cannot each read the old invocation list and lose the other's change.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_itemOperation = (ItemOperationCallback)Delegate.Combine(m_itemOperation, value);
                // GC.KeepAlive keeps this instance reachable up to this point; the same call
                // closes almost every method below.
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_itemOperation = (ItemOperationCallback)Delegate.Remove(m_itemOperation, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Fires a <see name="ItemOperation"/> event.
        /// </summary>
        /// <param name="value0">event data</param>
        protected void raise_ItemOperation(WcNotify value0)
        {
            // Copying the field into a local first means a remove on another thread between the
            // null check and the call cannot turn the call into a null dereference. Handlers added
            // after the copy miss this notification.
            ItemOperationCallback ItemOperation = m_itemOperation;
            if (ItemOperation != null)
            {
                ItemOperation(value0);
            }
        }

        /// <summary>
        /// Invoked on data transfer events.
        /// </summary>
        public event ProgressCallback Progress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_progress = (ProgressCallback)Delegate.Combine(m_progress, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_progress = (ProgressCallback)Delegate.Remove(m_progress, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Fires a <see name="Progress"/> event.
        /// </summary>
        /// <param name="value0">total transferred bytes</param>
        protected void raise_Progress(long value0)
        {
            // Same local-copy pattern as raise_ItemOperation; the value is the running byte total
            // the caller passes in, forwarded unchanged.
            ProgressCallback Progress = m_progress;
            if (Progress != null)
            {
                Progress(value0);
            }
        }

        /// <summary>
        /// Creates new instance of a Subversion client session.
        /// </summary>
        /// <param name="configDir">path to Subversion config directory</param>
        public Client(string configDir)
        {
            // The directory is made absolute once, against the current directory at construction
            // time; for example "cfg" with current directory C:\work becomes C:\work\cfg. Later
            // changes of the current directory therefore do not move it.
            m_configDir = configDir;

            if (m_configDir != null)
            {
                m_configDir = Path.GetFullPath(m_configDir);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates new instance of a Subversion client session.
        /// </summary>
        public Client()
        {
            // Without a config directory, every request that takes one is sent a null string in
            // its place.
            m_configDir = null;
        }

        void distruct()
        {
        }

        /// <summary>
        /// Subscribes to a <c>simpleAuth</c> callback.
        /// </summary>
        public event SimpleAuthCallback SimpleAuth
        {
            // Subscribers answer login prompts raised during any request. With several
            // subscribers, only the credentials returned by the last one are used, as with any
            // multicast delegate that returns a value.
            add
            {
                m_simpleAuth = (SimpleAuthCallback)Delegate.Combine(m_simpleAuth, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_simpleAuth = (SimpleAuthCallback)Delegate.Remove(m_simpleAuth, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Subscribes to a <c>AuthSSLServerTrust</c> callback.
        /// </summary>
        public event AuthSSLServerTrustCallback AuthSSLServerTrust
        {
            // Subscribers answer certificate-trust prompts. As with SimpleAuth, when several are
            // attached the last subscriber's returned credentials decide the answer sent to the
            // worker.
            add
            {
                m_authSSLServerTrust = (AuthSSLServerTrustCallback)Delegate.Combine(m_authSSLServerTrust, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_authSSLServerTrust = (AuthSSLServerTrustCallback)Delegate.Remove(m_authSSLServerTrust, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Retrieves the current status of a local working copy, like the
        /// svn_wc_status command-line client.
        /// </summary>
        /// <param name="path">path to file or directory</param>
        /// <param name="recurse"></param>
        /// <param name="getAll"></param>
        /// <param name="noIgnore"></param>
        /// <param name="ignoreExternals"></param>
        /// <param name="callback"></param>
        [HandleProcessCorruptedStateExceptions]
        public void GetStatus(string path, [MarshalAs(UnmanagedType.U1)] bool recurse, [MarshalAs(UnmanagedType.U1)] bool getAll, [MarshalAs(UnmanagedType.U1)] bool noIgnore, [MarshalAs(UnmanagedType.U1)] bool ignoreExternals, GetStatusCallback callback)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;
            int resp;

            // Every request borrows a worker from the global pool, and the handle is disposed in
            // the finally block whatever happens. Release is called only after a complete success
            // or error reply has been read. A throw in the middle of the exchange, from a
            // callback, GetFullPath or an unknown reply code, reaches Dispose without Release.
            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                // GetFullPath runs inside the try, so an empty or malformed path throws after the
                // worker is acquired but still passes through the finally block. The worker only
                // ever sees absolute paths; for example sub\a.txt with current directory C:\wc
                // becomes C:\wc\sub\a.txt.
                path = Path.GetFullPath(path);

                // The request code goes first, then the config directory, the path and four flags,
                // each flag as Int32 1 or 0. The worker reads these positionally, so the order and
                // the count must match its reader exactly.
                worker.WriteInt32(2);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                worker.WriteInt32((recurse) ? 1 : 0);
                worker.WriteInt32((getAll) ? 1 : 0);
                worker.WriteInt32((noIgnore) ? 1 : 0);
                worker.WriteInt32((ignoreExternals) ? 1 : 0);
                // Flush pushes the whole request out before the first reply code is read.
                worker.Flush();

                // Replies arrive as a stream of codes. 0 ends the call, 2 carries an error, 3
                // carries one status entry, and anything else goes to DefaultResponseHandler for
                // notifications, progress and auth prompts. Any number of 3 and other codes may
                // come before the final 0 or 2.
                while (true)
                {
                    resp = worker.ReadInt32();

                    if (resp == 0)
                    {
                        // Called on every success before the worker is released; each request
                        // below keeps this same order.
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        // The error is stored rather than thrown, so the handle is released and
                        // disposed first; it is rethrown after the finally block.
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else if (resp == 3)
                    {
                        // Fields are read in exactly the worker's write order. One extra or
                        // missing read would misalign every later value on the stream and all
                        // following replies.
                        string path1 = worker.ReadString();
                        int nodeKind = worker.ReadInt32();
                        int repoPropNodeKind = worker.ReadInt32();
                        int status = worker.ReadInt32();
                        int propStatus = worker.ReadInt32();
                        int textStatus = worker.ReadInt32();
                        int repoPropStatus = worker.ReadInt32();
                        int repoTextStatus = worker.ReadInt32();
                        string changeAuthor = worker.ReadString();
                        bool needsLock = worker.ReadBool();
                        int changedRev = worker.ReadInt32();
                        bool locked = worker.ReadBool();
                        string reposRelPath = worker.ReadString();
                        int revision = worker.ReadInt32();

                        bool textConflicted = worker.ReadBool();
                        bool propConflicted = worker.ReadBool();
                        bool treeConflicted = worker.ReadBool();
                        // The three flags combine into one ConflictKind. For example, text and
                        // tree conflicted without a property conflict gives Text | Tree, and no
                        // flags gives None.
                        ConflictKind conflictKind = ConflictKind.None;
                        conflictKind = (textConflicted) ? ConflictKind.Text : ConflictKind.None;
                        if (propConflicted)
                            conflictKind = conflictKind | ConflictKind.Prop;
                        if (treeConflicted)
                            conflictKind = conflictKind | ConflictKind.Tree;

                        // Raw integers are cast straight to the enum types with no range check, so
                        // an unexpected value from the worker becomes an unnamed enum value rather
                        // than an error.
                        Status st = new Status((SvnNodeKind)nodeKind, (SvnNodeKind)repoPropNodeKind, (WcStatusKind)status,
                            (WcStatusKind)propStatus, (WcStatusKind)textStatus, (WcStatusKind)repoPropStatus, (WcStatusKind)repoTextStatus,
                            changeAuthor, needsLock, changedRev, locked, reposRelPath, revision, conflictKind);
                        // The callback runs synchronously inside the read loop, once per entry and
                        // before the next code is read. An exception from it leaves the method
                        // with the handle disposed but not released.
                        callback(path1, st);
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            // An error whose code Module1 classes as unversioned is swallowed: the call returns
            // normally after whatever entries were already delivered. Any other stored error is
            // thrown.
            if (throwException != null)
            {
                if (Module1.IsUnversionedErrorCode((int)throwException.ErrorCode))
                    GC.KeepAlive(this);
                else
                    throw throwException;
            }
        }

        /// <summary>
        /// Result of GetPathState. UpgradeRequired and CleanupRequired come from specific worker
        /// error codes, not from a successful reply.
        /// </summary>
        public enum PathState
        {
            Versioned,
            Unversioned,
            UpgradeRequired,
            CleanupRequired
        };

        /// <summary>
        /// Result of CheckRepoPath; directories are split by whether the worker reports that they
        /// have children.
        /// </summary>
        public enum PathStatus
        {
            NotFound,
            File,
            EmptyFolder,
            FilledFolder
        };

        /// <summary>
        /// Determines whether the specified path is versioned.
        /// </summary>
        /// <param name="path">path to file or directory</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsVersionedPath(string path)
        {
            // Only Versioned maps to true. Unversioned, UpgradeRequired and CleanupRequired all
            // give false, and any other worker error propagates as an SvnException.
            return (GetPathState(path) == PathState.Versioned) ? true : false;
        }

        /// <summary>
        /// Determines the state of the specified path.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public PathState GetPathState(string path)
        {
            SvnException throwException = null;
            WorkerProcess worker = null;
            PathState ps;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            int resp;
            bool state = false;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // This request carries no config directory, only the absolute path, and the
                // success reply holds a single bool.
                worker.WriteInt32(1);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    resp = worker.ReadInt32();

                    if (resp == 0)
                    {
                        state = worker.ReadBool();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            // Three error classes become states instead of exceptions, tested in this order:
            // unversioned, upgrade required, cleanup required. Any other error is thrown. With no
            // error the bool decides, so a false reply also yields Unversioned.
            if (throwException != null && Module1.IsUnversionedErrorCode((int)throwException.ErrorCode))
                ps = PathState.Unversioned;
            else if (throwException != null && Module1.IsUpgradeRequiredErrorCode((int)throwException.ErrorCode))
                ps = PathState.UpgradeRequired;
            else if (throwException != null && Module1.IsCleanupRequiredErrorCode((int)throwException.ErrorCode))
                ps = PathState.CleanupRequired;
            else if (throwException != null)
                throw throwException;
            else
                ps = (state) ? (PathState.Versioned) : (PathState.Unversioned);

            // Runs only on the non-throwing paths; the state has been chosen by now and is
            // returned as is.
            GC.KeepAlive(this);
            return ps;
        }

        /// <summary>
        /// Gets the URL of the specified versioned item.
        /// </summary>
        public string GetURL(string path)
        {
            // GetURL and GetRepositoryRootURL each make their own round trip through GetPathUrls,
            // so a caller needing both values pays for two requests. Each result is whatever
            // string the worker sent.
            return GetPathUrls(path).url;
        }

        /// <summary>
        /// Gets the root URL of the repository where the specified path is located.
        /// </summary>
        public string GetRepositoryRootURL(string path)
        {
            return GetPathUrls(path).repoURL;
        }

        /// <summary>
        /// Sends the caller's ignore patterns with the config directory and path. The one-argument
        /// overload below uses the same request code but writes a null array instead.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsIgnoredPath(string path, string[] ignores)
        {
            bool ret = default(bool);
            WorkerProcess worker = null;
            SvnException throwException = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                worker.WriteInt32(22);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                // The array is handed to WriteStringArray as given, after the path; the worker's
                // reply is a single bool.
                worker.WriteStringArray(ignores);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        ret = worker.ReadBool();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Identical exchange to the overload above, except that no pattern list is supplied.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsIgnoredPath(string path)
        {
            bool ret = default(bool);
            WorkerProcess worker = null;
            SvnException throwException = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                worker.WriteInt32(22);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                // A null array takes the place of the patterns, so the wire layout stays the same
                // as in the other overload.
                worker.WriteStringArray(null);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        ret = worker.ReadBool();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Sends only the config directory, so the result depends on the configuration found there,
        /// or on a null string when the session has none.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public string[] GetGlobalIgnores()
        {
            SvnException throwException = null;
            WorkerProcess worker = null;
            string[] globalIgnores = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            globalIgnores = null;
            int resp;

            try
            {
                worker = handle.Obj;

                worker.WriteInt32(21);
                worker.WriteString(m_configDir);
                worker.Flush();

                while (true)
                {
                    resp = worker.ReadInt32();

                    if (resp == 0)
                    {
                        // The array follows the success code and is returned as read, with no
                        // copying or filtering on this side.
                        globalIgnores = worker.ReadStringArray();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return globalIgnores;
        }

        /// <summary>
        /// Sets/removes the value of a versioning property on the item.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void SetProperty(string path, string name, string value)
        {
            // The name and value are written without validation, so any check on them happens in
            // the worker and surfaces here as a thrown SvnException.
            WorkerProcess worker = null;
            SvnException throwException = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // Wire order is config directory, absolute path, name, value; the success reply
                // carries no payload.
                worker.WriteInt32(10);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                worker.WriteString(name);
                worker.WriteString(value);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets the value of a versioning property for the specified path.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public string GetProperty(string path, string name)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;
            int resp;
            string property = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            property = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // Unlike SetProperty, this request sends no config directory. The reply string is
                // returned as read, and HasSvnNeedsLock treats a null result as the property being
                // absent.
                worker.WriteInt32(3);
                worker.WriteString(path);
                worker.WriteString(name);
                worker.Flush();

                while (true)
                {
                    resp = worker.ReadInt32();

                    if (resp == 0)
                    {
                        property = worker.ReadString();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return property;
        }

        /// <summary>
        /// Checks whether the WC item has 'svn:needs-lock'
        /// property set.
        /// </summary>
        /// <returns>true if set</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasSvnNeedsLock(string path)
        {
            // Any non-null value counts as set, whatever its text. Errors from GetProperty
            // propagate rather than yielding false.
            bool result = GetProperty(path, "svn:needs-lock") != null;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Determines whether the specified directory is SVN administrative
        /// directory.
        /// </summary>
        /// <param name="dirname">directory name</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSVNAdmDir(string dirname)
        {
            // Purely local, case-insensitive invariant comparison of a bare name, so .svn, .SVN
            // and _Svn all match, while a full path ending in .svn or a name like svn does not. No
            // worker is used.
            return (CultureInfo.InvariantCulture.CompareInfo.Compare(dirname, ".SVN", CompareOptions.IgnoreCase) == 0 || CultureInfo.InvariantCulture.CompareInfo.Compare(dirname, "_SVN", CompareOptions.IgnoreCase) == 0) ? true : false;
        }
        
        /// <summary>
        /// Determines whether the specified directory is SVN administrative
        /// directory.
        /// </summary>
        /// <param name="dirname">directory name</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsCurrentSVNAdmDir(string dirname)
        {
            // .SVN in any case always matches. _SVN matches only while MSVN.IsAspNetHackEnabled is
            // true, and that flag is read again on every call.
            if(CultureInfo.InvariantCulture.CompareInfo.Compare(dirname, ".SVN", CompareOptions.IgnoreCase) == 0)
                return true;

            if (!MSVN.IsAspNetHackEnabled)
                return false;

            return CultureInfo.InvariantCulture.CompareInfo.Compare(dirname, "_SVN", CompareOptions.IgnoreCase) == 0;
        }

        /// <summary>
        /// Determines whether the file is binary.
        /// </summary>
        /// <param name="path">path to file</param>
        [HandleProcessCorruptedStateExceptions]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFileBinary(string path)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            worker = null;

            int resp;
            bool b = false;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // Sends just the absolute path. The reply holds one bool with the worker's
                // verdict; the file is not opened on this side.
                worker.WriteInt32(29);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    resp = worker.ReadInt32();

                    if (resp == 0)
                    {
                        b = worker.ReadBool();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return b;
        }

        /// <summary>
        /// Schedules an item for addition in the next commit.
        /// </summary>
        /// <param name="path">path to file or directory</param>
        /// <param name="recursive"></param>
        /// <param name="addParents"></param>
        [HandleProcessCorruptedStateExceptions]
        public void AddNode(string path, [MarshalAs(UnmanagedType.U1)] bool recursive, [MarshalAs(UnmanagedType.U1)] bool addParents)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // The two flags travel as Int32 1 or 0 after the path. Any notification replies
                // the worker sends during the add reach ItemOperation before this method returns.
                worker.WriteInt32(12);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                worker.WriteInt32((recursive) ? 1 : 0);
                worker.WriteInt32((addParents) ? 1 : 0);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanAddNode(string path, ref string reason)
        {
            return true;
        }

        /// <summary>
        /// Copies a Version Controlled resource.
        /// </summary>
        /// <param name="src">source path or URL</param>
        /// <param name="dst">destination path or URL</param>
        [HandleProcessCorruptedStateExceptions]
        public void CopyNode(string src, string dst)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                // Both src and dst are converted with GetFullPath before anything is written, so
                // they are handled as local file-system paths. A value GetFullPath rejects throws
                // before the request is sent.
                src = Path.GetFullPath(src);

                dst = Path.GetFullPath(dst);


                // Wire order is config directory, source, destination; the success reply has no
                // payload.
                worker.WriteInt32(13);
                worker.WriteString(m_configDir);
                worker.WriteString(src);
                worker.WriteString(dst);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Moves a Version Controlled resource.
        /// </summary>
        /// <param name="src">source path or URL</param>
        /// <param name="dst">destination path or URL</param>
        [HandleProcessCorruptedStateExceptions]
        public void RenameNode(string src, string dst)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                src = Path.GetFullPath(src);

                dst = Path.GetFullPath(dst);

                // Same wire layout as CopyNode, told apart only by the request code; the worker
                // always gets src before dst.
                worker.WriteInt32(14);
                worker.WriteString(m_configDir);
                worker.WriteString(src);
                worker.WriteString(dst);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Marks the item for deletion in the next commit.
        /// </summary>
        public void DeleteNode(string path)
        {
            // Delegates to DoDeleteLocal with keepLocal false; ExcludeNode below differs only in
            // passing true.
            DoDeleteLocal(path, false);
        }


        /// <summary>
        /// Exclude the item from the working copy.
        /// </summary>
        public void ExcludeNode(string path)
        {
            DoDeleteLocal(path, true);
        }

        /// <summary>
        /// Returns the Subversion version number.
        /// </summary>
        /// <returns>version object containing version numbers and tag</returns>
        public static Version GetVersion()
        {
            // Returns fixed numbers and a fixed version string without querying any worker, so
            // every call yields the same struct.
            Version v = default(Version);
            v.Major = 1;
            v.Minor = 14;
            v.Patch = 5;
            v.Tag = "";
            v.VersionString = "1.14.5 (r1922182)";
            return v;
        }

        /// <summary>
        /// Checks out a working copy.
        /// </summary>
        /// <param name="url">URL to check out</param>
        /// <param name="path">path to be checked out to</param>
        /// <param name="ignoreExternals"></param>
        /// <param name="canceler">cancel operation</param>
        [HandleProcessCorruptedStateExceptions]
        public void Checkout(string url, string path, [MarshalAs(UnmanagedType.U1)] bool ignoreExternals, Canceler canceler)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                // The canceler is turned into a handle through Module1 for this particular worker.
                // This happens inside the try, so a failure there still disposes the pool handle.
                IntPtr worker_Handle = Module1.CallbackHandleFromCanceler(canceler, worker);

                path = Path.GetFullPath(path);

                // Wire order is config directory, canceler handle, URL, local path, flag. Switch
                // sends the path before the URL, so the two layouts are not interchangeable.
                worker.WriteInt32(17);
                worker.WriteString(m_configDir);
                worker.WriteHandle(worker_Handle);
                worker.WriteString(url);
                worker.WriteString(path);
                worker.WriteInt32((ignoreExternals) ? 1 : 0);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates a new local repository at local path.
        /// </summary>
        /// <param name="path">local path to local repository must be an absolute path</param>
        [HandleProcessCorruptedStateExceptions]
        public void CreateLocalRepository(string path)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // Only the config directory and the absolute repository path are sent. GetFullPath
                // already makes any relative input absolute, so the summary's requirement holds
                // for whatever the caller passes.
                worker.WriteInt32(18);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }


        /// <summary>
        /// The integer returned is always the one read after the success code, because every other
        /// way out of the method throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int Switch(string path, string url, int revNum, Canceler canceler)
        {
            int retVal = default(int);
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                // Same canceler-to-handle step as Checkout, tied to the worker just acquired.
                IntPtr worker_Handle = Module1.CallbackHandleFromCanceler(canceler, worker);

                path = Path.GetFullPath(path);

                worker.WriteInt32(15);
                worker.WriteString(m_configDir);
                worker.WriteHandle(worker_Handle);
                worker.WriteString(path);
                worker.WriteString(url);
                // revNum is sent as a plain Int32, exactly as passed, with no range check on this
                // side.
                worker.WriteInt32(revNum);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        retVal = worker.ReadInt32();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// Create directories in repository.
        /// </summary>
        /// <param name="urls">directories to create</param>
        public void MkDir(string[] urls)
        {
            // Forwards with a null commit message, which is written to the worker as a null
            // string.
            MkDir(urls, null);
        }

        /// <summary>
        /// Create directories in repository.
        /// </summary>
        /// <param name="urls">directories to create</param>
        /// <param name="message">commit message</param>
        [HandleProcessCorruptedStateExceptions]
        public void MkDir(string[] urls, string message)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                // The URLs go out as given, without GetFullPath, with the message after the array.
                worker.WriteInt32(19);
                worker.WriteString(m_configDir);
                worker.WriteStringArray(urls);
                worker.WriteString(message);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Determines whether specified path is valid NodeKind.
        /// </summary>
        /// <param name="path">path to file or directory in the local repository</param>
        /// <returns>node kind</returns>
        [HandleProcessCorruptedStateExceptions]
        public PathStatus CheckRepoPath(string path)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            svn_node_kind_t kind;
            PathStatus ok_kind;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            ok_kind = PathStatus.NotFound;

            try
            {
                worker = handle.Obj;

                // The path is not passed through GetFullPath, so it reaches the worker exactly as
                // the caller wrote it.
                worker.WriteInt32(20);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        // Both values are read before the switch, so the stream stays aligned
                        // whatever the kind; has_children only affects directories.
                        kind = (svn_node_kind_t)(worker.ReadInt32());
                        bool has_children = worker.ReadBool();
                        // None or unknown gives NotFound, file gives File, and directory gives
                        // FilledFolder or EmptyFolder by the child flag. Any other kind falls to
                        // default and keeps the initial NotFound.
                        switch (kind)
                        {
                            case svn_node_kind_t.svn_node_none:
                            case svn_node_kind_t.svn_node_unknown:
                                ok_kind = PathStatus.NotFound;
                                break;

                            case svn_node_kind_t.svn_node_file:
                                {
                                    ok_kind = PathStatus.File;
                                }
                                break;

                            case svn_node_kind_t.svn_node_dir:
                                {
                                    ok_kind = (has_children) ? PathStatus.FilledFolder : PathStatus.EmptyFolder;
                                }
                                break;

                            default:
                                break;
                        }

                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;
            GC.KeepAlive(this);
            return ok_kind;
        }

        /// <summary>
        /// Returns the path of the pristine version of a working file.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public string GetPristineFileName(string path)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            int resp;
            string value = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            value = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // Sends only the absolute working path and returns the path string from the reply;
                // no file is read here.
                worker.WriteInt32(5);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    resp = worker.ReadInt32();

                    if (resp == 0)
                    {
                        value = worker.ReadString();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// Prepares a file pointed to by given input path (conflict file
        /// copy, for example) to serve as a file 'base' impersonation. At the end
        /// of the call the file at outputPath exists and is normalized
        /// according to the properties associated with the input file.
        /// </summary>
        ///
        /// <param name="filePath">A path to normalize</param>
        ///
        /// <param name="outputPath">Return a path there</param>
        [HandleProcessCorruptedStateExceptions]
        public void PrepareBaseFile(string filePath, string outputPath)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                // Both paths are made absolute. The worker writes outputPath from filePath, so
                // nothing is returned except through a thrown error.
                filePath = Path.GetFullPath(filePath);
                outputPath = Path.GetFullPath(outputPath);

                worker.WriteInt32(30);
                worker.WriteString(filePath);
                worker.WriteString(outputPath);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns last changed revision of a versioned item.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int GetLastChangedRevision(string path)
        {
            int last_changed_rev = default(int);
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // The request carries only the path; the Int32 after the success code is returned
                // directly.
                worker.WriteInt32(33);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        last_changed_rev = worker.ReadInt32();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return last_changed_rev;
        }

        /// <summary>
        /// Classification of an svn:eol-style value, as produced by GetEolStyleFromValue.
        /// </summary>
        public enum EolStyle {
            Unknown,
            None,
            Native,
            Fixed
        };

        /// <summary>
        /// Converts <c>svn:eol-style</c> property value to actual EOL string
        /// and style identifier.
        /// </summary>
        /// <param name="style">svn:eol-style constant</param>
        /// <param name="eol">EOL</param>
        /// <param name="eolPropValue"></param>
        public static void GetEolStyleFromValue(out EolStyle style, out string eol, string eolPropValue)
        {
            // Comparisons use String.CompareTo, which is case-sensitive, so values such as lf or
            // crlf fall through to Unknown with a null eol. Only a null value yields None.
            if ((eolPropValue == null))
            {
                eol = null;
                style = EolStyle.None;
            }
            else if ((eolPropValue.CompareTo("native") == 0))
            {
                // native is mapped to CRLF unconditionally, the same string as the fixed CRLF
                // case. It differs from that case only in the style reported.
                eol = "\r\n";
                style = EolStyle.Native;
            }
            else if ((eolPropValue.CompareTo("LF") == 0))
            {
                eol = "\n";
                style = EolStyle.Fixed;
            }
            else if ((eolPropValue.CompareTo("CR") == 0))
            {
                eol = "\r";
                style = EolStyle.Fixed;
            }
            else if ((eolPropValue.CompareTo("CRLF") == 0))
            {
                eol = "\r\n";
                style = EolStyle.Fixed;
            }
            else
            {
                eol = null;
                style = EolStyle.Unknown;
            }
        }

        /// <summary>
        /// Returns array of keywords.
        /// </summary>
        /// <param name="prop">the value of <c>svn:keywords</c> property</param>
        [HandleProcessCorruptedStateExceptions]
        public string[] GetKeywords(string prop)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            int resp;
            string[] kw = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            kw = null;

            try
            {
                worker = handle.Obj;

                // Parsing of the property value is left entirely to the worker: prop is sent as
                // given, and the array in the reply is returned as read.
                worker.WriteInt32(4);
                worker.WriteString(prop);
                worker.Flush();

                while (true)
                {
                    resp = worker.ReadInt32();

                    if (resp == 0)
                    {
                        kw = worker.ReadStringArray();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return kw;
        }

        /// <summary>
        /// Collapses a list of keywords using empty values.
        /// </summary>
        /// <param name="text">array of strings to translate</param>
        /// <param name="keywords">list of keywords</param>
        /// <returns>translated lines</returns>
        public string[] CollapseKeywords(string[] text, string[] keywords)
        {
            int i;
            // Each keyword maps to an empty value. Hashtable.Add throws ArgumentException on a
            // repeated keyword, and a null array throws at keywords.Length, both before any worker
            // is taken.
            Hashtable kw = new Hashtable();

            for (i = 0; i < keywords.Length; i++)
            {
                kw.Add(keywords[i], string.Empty);
            }

            GC.KeepAlive(this);
            // The actual work is one TranslateStrings exchange with expand false and a null
            // end-of-line value, so the keyword table is the only translation data sent.
            return TranslateStrings(text, false, new TranslationParams(null, kw));
        }

        /// <summary>
        /// Returns translation parameters for the item.
        /// </summary>
        /// <param name="path">path to versioned item</param>
        [HandleProcessCorruptedStateExceptions]
        public TranslationParams GetTranslateStringsParams(string path)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            string eol;

            eol = null;
            Hashtable keywords;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            eol = null;
            keywords = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // Sends the absolute path and reads back the end-of-line string first, then the
                // keyword table. Both go into a new TranslationParams, which can be passed to
                // TranslateStrings for the same file.
                worker.WriteInt32(32);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        eol = worker.ReadString();
                        keywords = worker.ReadStringHashtable();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return new TranslationParams(eol, keywords);
        }

        /// <summary>
        /// Translates a list of strings.
        /// </summary>
        /// <param name="text">array of strings to translate</param>
        /// <param name="expand"></param>
        /// <param name="translationParams">the translation params</param>
        /// <returns>translated lines</returns>
        [HandleProcessCorruptedStateExceptions]
        public string[] TranslateStrings(string[] text, [MarshalAs(UnmanagedType.U1)] bool expand, TranslationParams translationParams)
        {
            WorkerProcess worker = null;
            SvnException throwException = default(SvnException);
            int respCode;
            string[] translated = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                // The exchange has three stages on one worker: the parameters under one request
                // code, one request per line, then a closing request. A single handle spans all
                // three stages.
                worker.WriteInt32(6);
                worker.WriteInt32((expand) ? 1 : 0);
                worker.WriteString(translationParams.Eol);
                worker.WriteStringHashtable(translationParams.Keywords);
                worker.Flush();

                // The output array is sized before any line is sent, so an empty input still runs
                // the opening and closing stages and returns an empty array. A null text throws
                // here, after the parameters were already sent.
                translated = new string[text.Length];

                // Each line is a strict request and reply: the row is flushed and exactly one code
                // is read, 4 with the translated row or 2 with an error. Notification codes are
                // not accepted here and throw UnknownIpcCodeException.
                for (int i = 0; i < text.Length; i++)
                {
                    worker.WriteInt32(7);
                    worker.WriteString(text[i]);
                    worker.Flush();

                    respCode = worker.ReadInt32();

                    if (respCode == 4)
                    {
                        string translatedRow = worker.ReadString();
                        translated[i] = translatedRow;
                    }
                    else if (respCode == 2)
                    {
                        // An error stops the loop and skips the closing stage; the partly filled
                        // array is discarded when the stored error is thrown below.
                        throwException = worker.ReadException();
                        break;
                    }
                    else
                    {
                        throw new UnknownIpcCodeException(respCode);
                    }
                }

                // The closing request is sent only when every line succeeded. Its reply must be 0
                // or an error; anything else throws.
                if (throwException == null)
                {
                    worker.WriteInt32(8);
                    worker.Flush();
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                    }
                    else
                    {
                        throw new UnknownIpcCodeException(resp);
                    }
                }

                // Release sits after both branches, so it runs after a line error as well as after
                // success, but not when an UnknownIpcCodeException leaves the try.
                handle.Release();
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return translated;
        }



        /// <summary>
        /// Reads information about the conflict from the entry pointed to by path.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public TextConflictInformation GetTextConflictInformation(string path)
        {
            WorkerProcess worker = null;
            TextConflictInformation texCoInfo = null;
            SvnException throwException = null;
            texCoInfo = null;
            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            // conflict_Handle is a boxed scratch variable reused for a bool, strings and ints.
            // Each cast back must match the type just stored in it, or an InvalidCastException is
            // thrown.
            Object conflict_Handle;
            throwException = null;
            texCoInfo = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                worker.WriteInt32(34);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        // The first bool says whether conflict data follows. When it is false,
                        // nothing else is read and null is returned.
                        conflict_Handle = worker.ReadBool();
                        if ((bool)conflict_Handle)
                        {
                            texCoInfo = new TextConflictInformation();
                            // Read order is base path, optional base version, theirs path,
                            // optional theirs version, mine path, mine repository-relative path.
                            // Each optional version is preceded by a bool and, when present, holds
                            // a repository-relative path and a revision.
                            texCoInfo.BasePath = worker.ReadString();
                            if (worker.ReadBool())
                            {
                                texCoInfo.BaseVersion = new ConflictVersion();
                                conflict_Handle = worker.ReadString();
                                texCoInfo.BaseVersion.RepoRelPath = (string)conflict_Handle;
                                conflict_Handle = worker.ReadInt32();
                                texCoInfo.BaseVersion.Rev = (int)conflict_Handle;
                            }
                            else
                            {
                                texCoInfo.BaseVersion = null;
                            }
                            texCoInfo.TheirsPath = worker.ReadString();
                            if (worker.ReadBool())
                            {
                                texCoInfo.TheirsVersion = new ConflictVersion();
                                conflict_Handle = worker.ReadString();
                                texCoInfo.TheirsVersion.RepoRelPath = (string)conflict_Handle;
                                conflict_Handle = worker.ReadInt32();
                                texCoInfo.TheirsVersion.Rev = (int)conflict_Handle;
                            }
                            else
                            {
                                texCoInfo.TheirsVersion = null;
                            }
                            texCoInfo.MinePath = worker.ReadString();
                            texCoInfo.MineRepoRelPath = worker.ReadString();
                        }
                        else
                        {
                            texCoInfo = null;
                        }
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return texCoInfo;
        }

        /// <summary>
        /// Mark the file pointed to by path resolved, or
        /// asserts that the existing 'text' conflict on the file has been
        /// resolved by the client.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ResolveTextConflict(string nodePath, string mergedPath)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            bool textConflictResolved = default(bool);

            try
            {
                worker = handle.Obj;

                nodePath = Path.GetFullPath(nodePath);
                mergedPath = Path.GetFullPath(mergedPath);

                // Sends the config directory, then the node path and the merged file path, both
                // absolute. The bool reply is returned as is, and a failure arrives as a thrown
                // SvnException rather than as false.
                worker.WriteInt32(35);
                worker.WriteString(m_configDir);
                worker.WriteString(nodePath);
                worker.WriteString(mergedPath);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        textConflictResolved = worker.ReadBool();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return textConflictResolved;
        }

        /// <summary>
        /// Perform upgrade working copy format
        /// </summary>
        /// <param name="path">path to working copy</param>
        [HandleProcessCorruptedStateExceptions]
        public void UpgradeWc(string path, Canceler canceler)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;
                // Same canceler handling as Checkout: the handle is derived for this particular
                // worker and written right after the config directory.
                IntPtr worker_Handle = Module1.CallbackHandleFromCanceler(canceler, worker);

                path = Path.GetFullPath(path);

                worker.WriteInt32(16);
                worker.WriteString(m_configDir);
                worker.WriteHandle(worker_Handle);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Retrieves old Wc root if it is to be upgraded if the path is not to be upgraded still will be returned.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public string GetOldWcRoot(string path)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            worker = null;
            string oldWcRoot = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            oldWcRoot = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // Sends the config directory and absolute path and returns the reply string
                // unmodified.
                worker.WriteInt32(23);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        oldWcRoot = worker.ReadString();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return oldWcRoot;
        }

        /// <summary>
        /// Sent to the worker by its integer value, so the default numbering matters: Null is 0,
        /// Abort 1, and so on up to SvnErrMalfunctionNoRet at 5.
        /// </summary>
        public enum CrashCode
        {
            Null,
            Abort,
            SvnAssert,
            SvnAssertNoRet,
            SvnErrMalfunction,
            SvnErrMalfunctionNoRet
        };

        /// <summary>
        /// Crash a worker using internal SVN macros.
        /// </summary>
        /// <param name="code">what to do</param>
        [HandleProcessCorruptedStateExceptions]
        public void CrashTest(CrashCode code)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {

                worker = handle.Obj;

                // Asks the worker to fail in the chosen way. If the worker still answers, its
                // reply is handled like any other request.
                worker.WriteInt32(28);
                worker.WriteInt32(((int)(code)));
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        public void Revert(string[] fullNormalizedPaths, [MarshalAs(UnmanagedType.U1)] bool recursive, Canceler canceler)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;
                IntPtr worker_Handle = Module1.CallbackHandleFromCanceler(canceler, worker);

                // Paths are sent as given, without GetFullPath, so callers must already supply the
                // full normalized paths the parameter name asks for. All of them travel in one
                // request with one recursive flag.
                worker.WriteInt32(31);
                worker.WriteString(m_configDir);
                worker.WriteHandle(worker_Handle);
                worker.WriteStringArray(fullNormalizedPaths);
                worker.WriteInt32((recursive) ? 1 : 0);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }


        /// <summary>
        /// Opens a session on a repository URL. The worker stays out of the pool, locked to the
        /// session, until the session is disposed.
        /// </summary>
        /// <param name="url">URL inside the repository</param>
        [HandleProcessCorruptedStateExceptions]
        public RemoteSession OpenRemoteSession(string url)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            RemoteSession session = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();

            try
            {
                worker = handle.Obj;

                worker.WriteInt32(36);
                worker.WriteString(m_configDir);
                worker.WriteString(url);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        // The repository root URL, then the path of url relative to it. No
                        // terminator follows: the worker now serves this session only.
                        string repositoryRootUrl = worker.ReadString();
                        string relativePath = worker.ReadString();
                        session = new RemoteSession(handle, repositoryRootUrl, relativePath);
                        handle = null;
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return session;
        }

        /// <summary>
        /// Retrieves directories from remote HEAD (with progress callback).
        /// </summary>
        /// <param name="session">svn session</param>
        /// <param name="relpath">session-relative path</param>
        public string[] GetDirectories(RemoteSession session, string relpath)
        {
            // Unlike the pooled requests, this borrows the worker held by a RemoteSession. It
            // stays locked for the whole exchange and is unlocked before any stored error is
            // thrown.
            WorkerProcess worker = session.LockWorker();
            int resp;
            SvnException throwException = null;
            string[] directories = null;

            worker.WriteInt32(38);
            worker.WriteString(relpath);
            worker.Flush();

            // The first code is checked before the loop. Intermediate codes go to
            // DefaultResponseHandler, and reading stops at 0 or at an error.
            resp = worker.ReadInt32();
            if (resp != 0)
            {
                do
                {
                    if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                    resp = worker.ReadInt32();
                } while (resp != 0);
            }
            if (throwException == null)
            {
                // After the success code come the directory array and a trailing code that must be
                // 1; any other trailing value throws UnknownIpcCodeException.
                directories = worker.ReadStringArray();
                int resp2 = worker.ReadInt32();
                if (resp2 != 1)
                    throw new UnknownIpcCodeException(resp2);
            }

            session.UnlockWorker();
            if (throwException != null)
                throw throwException;
            GC.KeepAlive(this);
            return directories;
        }

        [HandleProcessCorruptedStateExceptions]
        private void DoDeleteLocal(string path, [MarshalAs(UnmanagedType.U1)] bool keepLocal)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                // keepLocal travels as Int32 1 or 0 after the path and is the only difference
                // between DeleteNode and ExcludeNode.
                worker.WriteInt32(11);
                worker.WriteString(m_configDir);
                worker.WriteString(path);
                worker.WriteInt32((keepLocal) ? 1 : 0);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
        }


        [HandleProcessCorruptedStateExceptions]
        private CopyMoveAbility CheckCopyMoveAbility(string src, string dst, [MarshalAs(UnmanagedType.U1)] bool isMove, ref string reason)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            int resp;
            CopyMoveAbility ability = CopyMoveAbility.Ok;

            try
            {

                worker = handle.Obj;

                src = Path.GetFullPath(src);

                dst = Path.GetFullPath(dst);

                worker.WriteInt32(24);
                worker.WriteString(m_configDir);
                worker.WriteString(src);
                worker.WriteString(dst);
                worker.WriteInt32((isMove) ? 1 : 0);
                worker.Flush();

                while (true)
                {
                    resp = worker.ReadInt32();

                    if (resp == 0)
                    {
                        ability = (CopyMoveAbility)(worker.ReadInt32());
                        reason = worker.ReadString();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return ability;
        }

        /// <summary>
        /// Determines whether a file can be renamed (moved) to dst; when it cannot, reason tells why.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanRenameFile(string src, string dst, ref string reason)
        {
            return IsCopyMoveAllowed(CheckCopyMoveAbility(src, dst, true, ref reason), false);
        }

        /// <summary>
        /// Determines whether a directory can be renamed (moved) to dst; when it cannot, reason
        /// tells why.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanRenameDir(string src, string dst, ref string reason)
        {
            return IsCopyMoveAllowed(CheckCopyMoveAbility(src, dst, true, ref reason), true);
        }

        /// <summary>
        /// Ok allows the operation; a conflicted source or a missing destination forbids it, and so
        /// does a mixed-revision subtree for a directory. Any other verdict is an unknown answer.
        /// </summary>
        private static bool IsCopyMoveAllowed(CopyMoveAbility ability, bool isDir)
        {
            if (ability == CopyMoveAbility.Ok)
                return true;
            if (ability == CopyMoveAbility.DestinationMissing || ability == CopyMoveAbility.SourceConflicted
                || (isDir && ability == CopyMoveAbility.SourceMixedRevisionSubtree))
                return false;
            throw new Exception(string.Format("Unknown response code from IpcCommand.ipc_cmd_can_copymove request: {0}", (int)ability));
        }

        /// <summary>
        /// Holds the two strings from one GetPathUrls reply, so GetURL and GetRepositoryRootURL
        /// share one request implementation.
        /// </summary>
        private class PathUrls
        {
            public string repoURL;
            public string url;
        };

        [HandleProcessCorruptedStateExceptions]
        private PathUrls GetPathUrls(string path)
        {
            WorkerProcess worker = null;
            SvnException throwException = null;
            PathUrls result;

            worker = null;

            ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            throwException = null;
            // Both fields start null and are only filled from a success reply; on an error the
            // object is discarded by the throw.
            result = new PathUrls();
            result.repoURL = null;
            result.url = null;

            try
            {
                worker = handle.Obj;

                path = Path.GetFullPath(path);

                worker.WriteInt32(9);
                worker.WriteString(path);
                worker.Flush();

                while (true)
                {
                    int resp = worker.ReadInt32();
                    if (resp == 0)
                    {
                        // The repository root comes first on the wire and the item URL second;
                        // swapping these reads would swap the two public results.
                        result.repoURL = worker.ReadString();
                        result.url = worker.ReadString();
                        Module1.InvokeWorkerDebug(worker);
                        handle.Release();
                        break;
                    }
                    else if (resp == 2)
                    {
                        throwException = worker.ReadException();
                        handle.Release();
                        break;
                    }
                    else
                    {
                        DefaultResponseHandler(resp, worker);
                    }
                }
            }
            finally
            {
                if (handle != null)
                    handle.Dispose();
            }

            if (throwException != null)
                throw throwException;

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Handles every reply code not specific to the current request: 5 notification, 6
        /// progress, 7 login prompt, 8 certificate prompt. For the two prompts it writes and
        /// flushes an answer before returning, so the caller's loop can keep reading. Any other
        /// code throws UnknownIpcCodeException, which leaves the caller's loop with the handle
        /// disposed but not released.
        /// </summary>
        private void DefaultResponseHandler(int resp, WorkerProcess worker)
        {
            WcNotify wcNotify;
            SimpleCredentials creds;
            SSLServerTrustCredentials errorAndCreds;
            ProgressCallback progress_cancel;
            ItemOperationCallback item_Operation;
            int response;
            SSLServerCertInfo certData;
            bool mayStore;
            string realm;
            string subjectName;
            string issuerDNName;
            string notValidBefore;
            string notValidAfter;
            string fingerprint;
            string certAsPem;

            if (resp == 5)
            {
                // Notification fields are read in fixed order: path, action, node kind, property
                // state, content state, revision, then a bool saying whether an error follows.
                wcNotify = new WcNotify();
                wcNotify.path = worker.ReadString();
                wcNotify.action = (NotifyAction)(worker.ReadInt32());
                wcNotify.Kind = (SvnNodeKind)(worker.ReadInt32());
                wcNotify.PropState = (NotifyState)(worker.ReadInt32());
                wcNotify.ContentState = (NotifyState)(worker.ReadInt32());
                wcNotify.Revision = worker.ReadInt32();

                if (worker.ReadBool())
                {
                    // Only the message of the embedded error is kept; the exception object is not
                    // thrown, so a failing item does not stop the request.
                    SvnException e = worker.ReadException();
                    wcNotify.error = e.Message;
                }
                else
                {
                    wcNotify.error = null;
                }

                item_Operation = m_itemOperation;
                if (item_Operation != null)
                {
                    item_Operation(wcNotify);
                }
            }
            else if (resp == 6)
            {
                // The 64-bit value goes to Progress as read. With no subscriber it is still
                // consumed, so the stream stays aligned.
                long transferred = worker.ReadInt64();

                progress_cancel = m_progress;
                if (progress_cancel != null)
                {
                    progress_cancel(transferred);
                }
            }
            else if (resp == 7)
            {
                string ref_realm = worker.ReadString();

                string username = worker.ReadString();
                bool maySave = worker.ReadBool();
                // The initial credentials carry the suggested user name, no password and the save
                // flag. DoSimpleAuth returns whatever the subscriber returns, or a default
                // SimpleCredentials when there is none.
                creds = new SimpleCredentials(username, null, maySave);
                creds = this.DoSimpleAuth(ref_realm, creds);
                // Answer codes: 11 when no credentials came back, 10 when they are not valid,
                // otherwise 9 followed by user, password and the save flag as Int32 1 or 0.
                if (creds == null)
                {
                    worker.WriteInt32(11);
                }
                else if ((!creds.IsValid))
                {
                    worker.WriteInt32(10);
                }
                else
                {
                    worker.WriteInt32(9);
                    worker.WriteString(creds.User);
                    worker.WriteString(creds.Pass);
                    worker.WriteInt32((creds.MaySave) ? 1 : 0);
                }

                worker.Flush();
            }
            else if (resp == 8)
            {
                // Certificate fields arrive as realm, PEM text, subject, issuer, start and end of
                // validity, and fingerprint, followed by the failure mask and the may-store flag.
                realm = worker.ReadString();
                certAsPem = worker.ReadString();
                subjectName = worker.ReadString();
                issuerDNName = worker.ReadString();
                notValidBefore = worker.ReadString();
                notValidAfter = worker.ReadString();
                fingerprint = worker.ReadString();
                certData = new SSLServerCertInfo(certAsPem, subjectName, issuerDNName, notValidBefore, notValidAfter, fingerprint);
                int errMask = worker.ReadInt32();
                mayStore = worker.ReadBool();
                // The mask is reinterpreted through uint into SSLAuthFailures, so every bit is
                // kept even when the Int32 was negative.
                errorAndCreds = new SSLServerTrustCredentials((SSLAuthFailures)((uint)(errMask)), mayStore);
                errorAndCreds = this.FireAuthSSLServerTrust(realm, certData, errorAndCreds);
                // Same 11, 10, 9 answer scheme as the login prompt. An accepted answer carries the
                // save flag and the failure bits the subscriber left, written back as UInt32.
                if (errorAndCreds == null)
                {
                    worker.WriteInt32(11);
                }
                else if ((!errorAndCreds.IsValid))
                {
                    worker.WriteInt32(10);
                }
                else
                {
                    worker.WriteInt32(9);
                    response = ((errorAndCreds.MaySave) ? 1 : 0);
                    worker.WriteInt32(response);
                    worker.WriteUInt32((uint)(errorAndCreds.Failures));
                }

                worker.Flush();
            }
            else
            {
                throw new UnknownIpcCodeException(resp);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// With no subscriber, a default SimpleCredentials is returned instead of null, so the
        /// handler then answers 10 or 9 depending on that object's IsValid and never 11.
        /// </summary>
        private SimpleCredentials DoSimpleAuth(string realm, SimpleCredentials initialCreds)
        {
            SimpleCredentials credentials;
            if (m_simpleAuth == null)
            {
                credentials = new SimpleCredentials();
                GC.KeepAlive(this);
                return credentials;
            }
            credentials = m_simpleAuth(realm, initialCreds);
            GC.KeepAlive(this);
            return credentials;
        }

        /// <summary>
        /// Same fallback as DoSimpleAuth: without a subscriber, a default SSLServerTrustCredentials
        /// is returned, never null, so the certificate prompt is not answered with 11 in that case.
        /// </summary>
        private SSLServerTrustCredentials FireAuthSSLServerTrust(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds)
        {
            SSLServerTrustCredentials credentials;
            if (m_authSSLServerTrust == null)
            {
                credentials = new SSLServerTrustCredentials();
                GC.KeepAlive(this);
                return credentials;
            }
            credentials = m_authSSLServerTrust(realm, certInfo, initialCreds);
            GC.KeepAlive(this);
            return credentials;
        }

        private void FireItemOperation(WcNotify wcNotify)
        {
            ItemOperationCallback itemOperation = m_itemOperation;
            if (itemOperation != null)
            {
                itemOperation(wcNotify);
            }
        }

        private void OnProgress(long transferred)
        {
            ProgressCallback progress = m_progress;
            if (progress != null)
            {
                progress(transferred);
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        /// <summary>
        /// Calls the virtual Dispose(true), which does nothing in this class; no worker is held
        /// between calls, since each request acquires and disposes its own handle.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
