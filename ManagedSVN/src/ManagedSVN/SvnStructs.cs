/*
 * Plain data carriers for working-copy status, server certificates, credential answers and
 * notifications, plus Canceler, a cancellation signal that can be polled or waited on.
 * SimpleCredentials and SSLServerTrustCredentials use IsValid to tell an answer given through the
 * parameterized constructor from the empty answer made by the parameterless one. Status and
 * WcNotify only hold values; nothing here checks or converts them.
 */
namespace ManagedSVN {
    using System;
    
    public class Canceler : IDisposable {
        private bool canceled;
        private System.Threading.EventWaitHandle cancelEvent;

        public Canceler() {
            this.canceled = false;
            // Manual reset keeps the event signaled after Cancel, so every waiter is released,
            // including threads that start waiting later.
            this.cancelEvent = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
        }

        public bool IsCanceled {
            get {
                return this.canceled;
            }
        }

        public System.Threading.EventWaitHandle CancelEvent {
            get {
                return this.cancelEvent;
            }
        }

        /// <summary>
        /// The flag is set before the event, and calling Cancel again just signals once more;
        /// Cancel must not follow Dispose, because cancelEvent is null by then.
        /// </summary>
        public void Cancel() {
            this.canceled = true;
            this.cancelEvent.Set();
            // Keeps this object reachable until Set has returned.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// With disposing false nothing is released; the event is freed only on the Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                DisposeCancelEvent();
            }
        }

        private void DisposeCancelEvent()
        {
            // Copying to a local and nulling the field makes a second Dispose call do nothing.
            System.Threading.EventWaitHandle handle = this.cancelEvent;
            if (handle != null) {
                handle.Dispose();
                this.cancelEvent = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize only matters for subclasses that add a finalizer, since this class
            // declares none.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    public class Status
    {
        public SvnNodeKind WcNodeKind;
        public SvnNodeKind ActualNodeKind;

        public WcStatusKind NodeStatus;
        public WcStatusKind TextStatus;
        public WcStatusKind PropStatus;
        public WcStatusKind CompatTextStatus;
        public WcStatusKind CompatPropStatus;

        public string Url = null;
        public int Revision = 0;
        public bool IsLocked = false;

        public bool Copied;
        public string CopiedFromURL = null;
        public int CopiedFromRevision = 0;

        public ConflictKind Conflict;

        /// <summary>
        /// The parameter order puts isLocked before revision, unlike the field order, so positional
        /// callers must follow this list.
        /// </summary>
        public Status(

            SvnNodeKind wcNodeKind, 
            SvnNodeKind actualNodeKind,

            WcStatusKind nodeStatus,
            WcStatusKind textStatus,
            WcStatusKind propStatus,
            WcStatusKind compatTextStatus,
            WcStatusKind compatPropStatus,

            string url,
            bool isLocked,
            int revision,

            bool copied,
            string copiedFromURL,
            int copiedFromRevision,

            ConflictKind conflict

            )
        {
            WcNodeKind = wcNodeKind;
            ActualNodeKind = actualNodeKind;
            NodeStatus = nodeStatus;
            TextStatus = textStatus;
            PropStatus = propStatus;
            CompatTextStatus = compatTextStatus;
            CompatPropStatus = compatPropStatus;

            Url = url;
            Revision = revision;
            IsLocked = isLocked;

            Copied = copied;
            CopiedFromURL = copiedFromURL;
            CopiedFromRevision = copiedFromRevision;

            Conflict = conflict;
        }
    }

    /// <summary>
    /// All fields keep the strings as passed; validity dates are not parsed.
    /// </summary>
    public class SSLServerCertInfo
    {
        public string Hostname;
        public string FingerPrint;
        public string ValidFrom;
        public string ValidUntil;
        public string IssuerDName;
        public string AsciiCert;

        public SSLServerCertInfo(string hostname, string fingerPrint, string validFrom, string validUntil, string issuerDName, string asciiCert)
        {
            Hostname = hostname;
            FingerPrint = fingerPrint;
            ValidFrom = validFrom;
            ValidUntil = validUntil;
            IssuerDName = issuerDName;
            AsciiCert = asciiCert;
        }
    }

    public class SimpleCredentials
    {
        public bool IsValid;
        public string User;
        public string Pass;
        public bool MaySave;

        public SimpleCredentials(string user, string pass, bool maySave)
        {
            IsValid = true;
            User = user;
            Pass = pass;
            MaySave = maySave;
        }

        /// <summary>
        /// Leaves User and Pass null and MaySave false, meaning no credentials were supplied.
        /// </summary>
        public SimpleCredentials()
        {
            IsValid = false;
        }
    }

    public class SSLServerTrustCredentials
    {
        public bool IsValid;
        public SSLAuthFailures Failures;
        public bool MaySave;

        public SSLServerTrustCredentials(SSLAuthFailures failures, bool maySave)
        {
            IsValid = true;
            Failures = failures;
            MaySave = maySave;
        }

        /// <summary>
        /// Failures keeps its default zero value when no trust answer is given.
        /// </summary>
        public SSLServerTrustCredentials()
        {
            IsValid = false;
        }
    }

    /// <summary>
    /// Has no constructor; fields are set directly, and path and error stay null until assigned.
    /// </summary>
    public class WcNotify
    {
        public string path = null;
        public NotifyAction action;
        public SvnNodeKind Kind;
        public string error = null;
        public NotifyState ContentState;
        public NotifyState PropState;
        public int Revision;
    }

}
