/*
 * An immutable snapshot of one node's Subversion working-copy status, built from the status type
 * of either of two clients and compared by value. Create takes the node kind from disk when the
 * node is unversioned and from the working copy otherwise, and keeps the URL only for deleted or
 * replaced nodes. The constructor without a conflict argument records no conflict. Only the Create
 * for the ManagedSVN status passes a conflict and an edited state; the other stores Unknown for
 * the edited state.
 */
using System;

using ManagedSVN;

namespace PriveLix.Core
{
    public struct RawStatus
    {
        /// <summary>
        /// For an unversioned node this is the kind found on disk; otherwise it is the working-copy
        /// kind (see Create).
        /// </summary>
        public readonly SvnNodeKind NodeKind;
        public readonly WcStatusKind NodeStatus;
        /// <summary>
        /// Text and property statuses come from the clients' compatibility fields, separate from
        /// NodeStatus.
        /// </summary>
        public readonly WcStatusKind TextStatus;
        public readonly WcStatusKind PropStatus;
        /// <summary>
        /// -1 in UnknownStatus.
        /// </summary>
        public readonly int Revision;
        /// <summary>
        /// Set only when NodeStatus is Deleted or Replaced; null otherwise.
        /// </summary>
        public readonly string DeletedURL;
        public readonly bool IsLocked;
        public readonly bool Copied;
        public readonly string CopiedFromURL;
        public readonly int CopiedFromRev;
        /// <summary>
        /// Unknown when the status comes from the newer client.
        /// </summary>
        public readonly EditedStatus Edited;
        /// <summary>The conflicts Subversion records on the node (the conflict info bars read them).</summary>
        public readonly PriveLix.Subversion.ConflictKind Conflict;

        /// <summary>
        /// Leaves Conflict at None; use the longer overload to record conflicts.
        /// </summary>
        public RawStatus(SvnNodeKind nodeKind, WcStatusKind nodeStatus, WcStatusKind textStatus, WcStatusKind propStatus, int revision, string deletedUrl, bool isLocked, bool copied, string copiedFromURL, int copiedFromRev, EditedStatus edited)
        {
            this.NodeKind = nodeKind;
            this.NodeStatus = nodeStatus;
            this.TextStatus = textStatus;
            this.PropStatus = propStatus;
            this.Revision = revision;
			this.DeletedURL = deletedUrl;
            this.IsLocked = isLocked;
            this.Copied = copied;
            this.CopiedFromURL = copiedFromURL;
            this.CopiedFromRev = copiedFromRev;
            this.Edited = edited;
            this.Conflict = PriveLix.Subversion.ConflictKind.None;
        }

        /// <summary>
        /// Fills every other field through the shorter overload, then overwrites the None conflict
        /// with the given one.
        /// </summary>
        public RawStatus(SvnNodeKind nodeKind, WcStatusKind nodeStatus, WcStatusKind textStatus, WcStatusKind propStatus, int revision, string deletedUrl, bool isLocked, bool copied, string copiedFromURL, int copiedFromRev, EditedStatus edited, PriveLix.Subversion.ConflictKind conflict)
            : this(nodeKind, nodeStatus, textStatus, propStatus, revision, deletedUrl, isLocked, copied, copiedFromURL, copiedFromRev, edited)
        {
            this.Conflict = conflict;
        }

		public override bool Equals(object obj)
		{
			// A boxed value of any other type is never equal.
			return obj is RawStatus ? this.Equals((RawStatus)obj) : false;
		}

		public static bool operator ==(RawStatus lhs, RawStatus rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(RawStatus lhs, RawStatus rhs)
		{
			return !lhs.Equals(rhs);
		}

		/// <summary>
		/// Every field is compared, and the URLs use string equality, so two nulls match.
		/// </summary>
		private bool Equals(RawStatus other)
		{
			return this.NodeKind == other.NodeKind && 
					this.NodeStatus == other.NodeStatus &&
					this.TextStatus == other.TextStatus && 
					this.PropStatus == other.PropStatus &&
					this.Revision == other.Revision &&
					this.DeletedURL == other.DeletedURL &&
					this.IsLocked == other.IsLocked && 
					this.Copied == other.Copied && 
					this.CopiedFromURL == other.CopiedFromURL &&
					this.CopiedFromRev == other.CopiedFromRev &&
					this.Edited == other.Edited &&
					this.Conflict == other.Conflict;
		}

		public override int GetHashCode()
		{
			// Conflict is left out of the hash, which still holds for Equals, since equal values
			// hash alike; null URLs add 0, and the sum wraps on overflow in an unchecked context.
			return this.NodeKind.GetHashCode() + 
					this.NodeStatus.GetHashCode() +
					this.TextStatus.GetHashCode() +
					this.PropStatus.GetHashCode() +
					this.Revision.GetHashCode() +
					(this.DeletedURL != null ? this.DeletedURL.GetHashCode() : 0) +
					this.IsLocked.GetHashCode() +
					this.Copied.GetHashCode() +
					(this.CopiedFromURL != null ? this.CopiedFromURL.GetHashCode() : 0) +
					this.CopiedFromRev.GetHashCode() +
					this.Edited.GetHashCode();
		}

        public override string ToString()
        {   
			// Only seven fields are printed; the URLs, copy source, edited state and conflict are
			// left out, so different statuses can print the same.
			return string.Format("[Kind: {0}, NodeStatus: {1}, TextStatus: {2}, PropStatus: {3}, Revision: {4}, IsLocked: {5}, Copied: {6}]",
				this.NodeKind, this.NodeStatus, this.TextStatus, this.PropStatus, this.Revision, this.IsLocked, this.Copied);
        }

		public static RawStatus Create(Status svnStatus, EditedStatus editStatus)
		{
			string deleteUrl = null;
			if (svnStatus.NodeStatus == WcStatusKind.Deleted || svnStatus.NodeStatus == WcStatusKind.Replaced)
				deleteUrl = svnStatus.Url;

			// E.g. an Unversioned status takes ActualNodeKind, while any other, such as Modified,
			// takes WcNodeKind; the conflict is cast between two enums, so they must keep matching
			// values.
			return new RawStatus(svnStatus.NodeStatus == WcStatusKind.Unversioned ? svnStatus.ActualNodeKind : svnStatus.WcNodeKind, svnStatus.NodeStatus, svnStatus.CompatTextStatus, svnStatus.CompatPropStatus, 
							     svnStatus.Revision, deleteUrl, svnStatus.IsLocked, svnStatus.Copied, svnStatus.CopiedFromURL,
							     svnStatus.CopiedFromRevision, editStatus, (PriveLix.Subversion.ConflictKind)svnStatus.Conflict);
		}

		/// <summary>
		/// A status from the newer client; the edited state is kept beside it (RecursiveStatus.EditedStatus).
		/// </summary>
		public static RawStatus Create(PriveLix.Subversion.Status svnStatus)
		{
			string deleteUrl = null;
			if (svnStatus.NodeStatus == WcStatusKind.Deleted || svnStatus.NodeStatus == WcStatusKind.Replaced)
				deleteUrl = svnStatus.Url;

			// No conflict is passed here, so Conflict stays None and Edited is Unknown.
			return new RawStatus(svnStatus.NodeStatus == WcStatusKind.Unversioned ? svnStatus.ActualNodeKind : svnStatus.WcNodeKind, svnStatus.NodeStatus, svnStatus.CompatTextStatus, svnStatus.CompatPropStatus,
							     svnStatus.Revision, deleteUrl, svnStatus.IsLocked, svnStatus.Copied, svnStatus.CopiedFromURL,
							     svnStatus.CopiedFromRevision, EditedStatus.Unknown);
		}

		/// <summary>
		/// Unknown kind, every status None, both revisions -1, no URLs, not locked or copied, and
		/// Edited Unknown.
		/// </summary>
		public static RawStatus UnknownStatus = new RawStatus(SvnNodeKind.Unknown, WcStatusKind.None, WcStatusKind.None, WcStatusKind.None, -1, null, false, false, null, -1, EditedStatus.Unknown);
    }
}
