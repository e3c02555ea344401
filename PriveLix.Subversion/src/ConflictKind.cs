/*
 * Conflict kinds as bit flags, so they can be combined, e.g. Text | Tree = 5.
 */
using System;

namespace PriveLix.Subversion
{
	[Flags]
	public enum ConflictKind
	{
		None   = 0,
		Text   = 1 << 0, // svn_wc_conflict_kind_text
		Prop   = 1 << 1, // svn_wc_conflict_kind_property
		Tree   = 1 << 2  // svn_wc_conflict_kind_tree
	}
}
