namespace PriveLix.Subversion
{
	/// <summary>
	/// Choice made while resolving a conflict.
	/// </summary>
	public enum ConflictOption
	{
		/// <summary>
		/// No option (resolver requested mark-as-resolved).
		/// </summary>
		Undefined = -1,

		/// <summary>
		/// Leave conflict unresolved and wait until user manually resolves.
		/// </summary>
		Postpone = 0,

		/// <summary>
		/// Use the 'base' version of the conflicted item.
		/// </summary>
		BaseText,

		/// <summary>
		/// Use the new ("theirs") version of the conflicted item.
		/// </summary>
		IncomingText,

		/// <summary>
		/// Use the current working copy version of the conflicted item.
		/// </summary>
		WorkingText,

		/// <summary>
		/// Use only the non-conflicting changes of the new ("theirs") version,
		/// and conflict markers for any conflicting changes.
		/// </summary>
		IncomingTextWhereConflicted,

		/// <summary>
		/// Use only the non-conflicting changes of the working copy, and conflict
		/// markers for any conflicting changes.
		/// </summary>
		WorkingTextWhereConflicted,

		/// <summary>
		/// Use the merged result.
		/// </summary>
		MergedText,

		/// <summary>
		/// Unspecified conflict choice.
		/// </summary>
		Unspecified,

		// 1.9 kind: tree conflict resolution stuff

		/// <summary>
		/// Accept the current local state as resolution to a tree conflict.
		/// </summary>
		AcceptCurrentWcState,

		/// <summary>
		/// Choose to update the move destination
		/// </summary>
		UpdateMoveDestination,

		/// <summary>
		/// Choose to update local edits (merge or update)
		/// </summary>
		UpdateAnyMovedAwayChildren,

		/// <summary>
		/// The update wants to add an unversioned dir or file but an ignored item with
		/// the same name exists, the conflict resolver decides that the existing
		/// item can be ignored and the incoming item versioned normally.
		/// Set result_code to:
		/// - svn_wc_conflict_choose_merged applies to an existing ignored path.
		/// - svn_wc_conflict_choose_update_text applies to an existing ignored file.
		/// - svn_wc_conflict_choose_replace applies to an existing ignored directory.
		/// </summary>
		IncomingAddIgnore,

		/// <summary>
		/// The update wants to add an unversioned file but a file with
		/// the same name and properties already exists, the conflict resolver decides
		/// that the incoming file can be merged (including properties) normally.
		/// Set result_code to svn_wc_conflict_choose_update_text to apply to an existing file.
		/// </summary>
		IncomingAddedFileTextMerge,

		/// <summary>
		/// The update wants to add an unversioned file but a file with
		/// the same name and properties already exists, the conflict resolver decides
		/// that the existing file can be replaced and then merged (including properties).
		/// Set result_code to svn_wc_conflict_choose_update_text to apply to an existing file.
		/// </summary>
		IncomingAddedFileReplaceAndMerge,

		/// <summary>
		/// The update wants to add a directory but an unversioned file or directory
		/// with the same name already exists, the conflict resolver decides that the
		/// existing item can be merged into the directory (including properties).
		/// Set result_code to svn_wc_conflict_choose_merged to apply to an existing directory.
		/// </summary>
		IncomingAddedDirMerge,

		/// <summary>
		/// The update wants to add a directory but an unversioned file or directory
		/// with the same name already exists, the conflict resolver decides that the
		/// existing item can be replaced with the incoming item (including properties).
		/// Set result_code to svn_wc_conflict_choose_merged to replace an existing directory.
		/// </summary>
		IncomingAddedDirReplace,

		/// <summary>
		/// The update wants to add a directory but an unversioned file or directory
		/// with the same name already exists, the conflict resolver decides that files
		/// and properties of the existing item can be replaced with the incoming item
		/// and any unversioned items remain unchanged in the directory.
		/// Set result_code to svn_wc_conflict_choose_merged to replace an existing directory.
		/// </summary>
		IncomingAddedDirReplaceAndMerge,

		/// <summary>
		/// The update wants to update a file but it was deleted locally,
		/// the conflict resolver decides that the deleted file should be left included.
		/// Set result_code to svn_wc_conflict_choose_merged.
		/// </summary>
		IncomingDeleteIgnore,

		/// <summary>
		/// The update wants to update a file but it was deleted locally,
		/// the conflict resolver decides that the incoming file should be updated.
		/// Set result_code to svn_wc_conflict_choose_update_text.
		/// </summary>
		IncomingDeleteAccept,

		/// <summary>
		/// The update wants to update a file or a directory that has been moved locally.
		/// The conflict resolver decides that the updates should be applied at the
		/// move destination.
		/// Set result_code to svn_wc_conflict_choose_update_move_destination.
		/// </summary>
		IncomingMoveFileTextMerge,

		/// <summary>
		/// The update wants to update a tree starting from the directory
		/// that has been moved locally.
		/// The conflict resolver decides that the files and sub-folders
		/// inside the move should be updated.
		/// Set result_code to svn_wc_conflict_choose_update_any_moved_away_child.
		/// </summary>
		IncomingMoveDirMerge,

		/// <summary>
		/// The update edits a file or tree starting after/inside a local move. Apply
		/// the update to the move destination.
		/// </summary>
		LocalMoveFileTextMerge,

		/// <summary>
		/// The update edits stuff controlled after/inside a local move. Apply the
		/// update to the move destination.
		/// </summary>
		LocalMoveDirMerge,

		/// <summary>
		/// The update edits a file or tree starting after a local move.
		/// Apply the update outside the moved source, either at a sibling node
		/// or at the closest ancestor (shallowest parent) of the move source.
		/// </summary>
		SiblingMoveFileTextMerge,

		/// <summary>
		/// The update edits stuff under a moved directory.
		/// Let incoming editing operations apply against existing local moves
		/// or additions, to the extent possible - taking over the move source
		/// or the parent directory of an incoming add.
		/// </summary>
		SiblingMoveDirMerge,

		/// <summary>
		/// The incoming change moved an existing file (the move destination),
		/// but the file is part of a local move too (on the move source or the destination).
		/// Apply the update to the move destination or explicitly merge.
		/// </summary>
		BothMovedFileMerge,

		/// <summary>
		/// The incoming change moved an existing file (the move destination),
		/// but the file is part of a local move too (on the move source or the destination).
		/// Follow both moves or explicitly merge.
		/// </summary>
		BothMovedFileMoveMerge,

		/// <summary>
		/// The incoming change moved an existing tree (the move destination),
		/// but the tree is part of a local move too (on the move source or the destination).
		/// Apply the incoming move to the destination or explicitly merge.
		/// </summary>
		BothMovedDirMerge,

		/// <summary>
		/// The incoming change moved an existing tree (the move destination),
		/// but the tree is part of a local move too (on the move source or the destination).
		/// Follow both moves or explicitly merge.
		/// </summary>
		BothMovedDirMoveMerge,

	}
}
