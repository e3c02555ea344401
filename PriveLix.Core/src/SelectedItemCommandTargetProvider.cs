/*
 * Turns the current Solution Explorer selection into command targets and caches them until the
 * selection changes. GetTargets builds the array once through RetrieveTargets, and
 * OnSelectionChanged clears the cache so the next call rebuilds it. Targets are gathered in a
 * case-insensitive table keyed by path, so a path reached twice yields one target. The target
 * flagged as main is moved to the front.
 */
using System;
using System.Collections.Generic;

using PriveLix.VS.Interface;
using System.IO;

using PriveLix.Utils;
using System.Collections;

namespace PriveLix.Core
{
	/// <summary>
	/// Implementation of command target provider for commands 
	/// that applies to selected itemns.
	/// </summary>
	public class SelectedItemCommandTargetProvider : ICommandTargetProvider
	{
		private Target[] cachedTargets;
		private readonly CommandContext ctx;

		/// <summary>
		/// Construct a new <c>SelectedItemCommandTargetProvider</c>.
		/// </summary>
		/// <param name="ctx">A command context.</param>
		public SelectedItemCommandTargetProvider( CommandContext ctx )
		{
			this.ctx = ctx;
		}

		#region ICommandTargetProvider Members

		/// <summary>
		/// Returns available targets.
		/// </summary>
		/// <returns>Array of targets for selected items.</returns>
		public Target[] GetTargets()
		{
			if( cachedTargets == null )
			{
				cachedTargets = RetrieveTargets();
			}

			return cachedTargets;
		}

		/// <summary>
		/// Indicates whether any item is selected in Solution Explorer.
		/// </summary>
		/// <returns><c>true</c> if at least one item is selected.</returns>
		public bool Available
		{
			get
			{
				SolutionExplorerSelection selection = ctx.VisualStudio.SolutionExplorer.GetSelection();
				// This reads the live selection rather than the cache, so it does not depend on
				// OnSelectionChanged having run.
				return selection.SelectedItems.Length > 0;
			}
		}

		public void OnSelectionChanged( object sender, PriveLix.VS.Interface.SelectionChangedEventArgs e )
		{
			cachedTargets = null;
		}

		#endregion

		private static void AddTarget( Hashtable targets, string path, TargetKind kind, bool isMain )
		{
			// Assigning by key lets a later entry for the same path replace an earlier one,
			// including its main flag.
			targets[ path ] = new Target( path, kind, isMain );
		}

		private static Target[] GetTargetsArray( Hashtable targets )
		{
			Target mainTarget = null;
			// Only the first main target found is moved, and the loop breaks right after removing
			// it so that enumeration does not continue over a changed table.
			foreach( DictionaryEntry entry in targets )
			{
				Target info = ( Target )entry.Value;
				if( info.IsMain )
				{
					mainTarget = info;
					targets.Remove( entry.Key );
					break;
				}
			}

			if( mainTarget == null )
			{
				Target[] result1 = new Target[ targets.Count ];
				targets.Values.CopyTo( result1, 0 );
				return result1;
			}

			// The main target goes at index 0, and the rest follow in the table's own order.
			Target[] result2 = new Target[ targets.Count + 1 ];
			result2[ 0 ] = mainTarget;
			targets.Values.CopyTo( result2, 1 );
			return result2;
		}


		private Target[] RetrieveTargets()
		{
			SolutionExplorerSelection selection = ctx.VisualStudio.SolutionExplorer.GetSelection();

			Hashtable targets = new CaseInsensitiveHashtable();
			foreach( SelectedItemInfo item in selection.SelectedItems )
			{
				switch( item.ItemType )
				{
					case ItemType.Miscellaneous:
					case ItemType.Solution:
					{
						// Solution and miscellaneous items become the folder that
						// FileUtils.GetProjectDirectory returns for their file name.
						AddTarget( targets, FileUtils.GetProjectDirectory( item.Filename ), TargetKind.Folder, false );
						break;
					}
					case ItemType.SolutionFolder:
					{
						string solutionPath = Path.GetDirectoryName( item.Filename );
						AddTarget( targets, solutionPath, TargetKind.Folder, false );
						break;
					}
					case ItemType.Child:
					{
						// A child item is the main target, and its own children are added as
						// non-main files.
						AddTarget( targets, item.Filename, TargetKind.File, true );
						foreach( SelectedItemInfo childItem in ctx.VisualStudio.SolutionExplorer.GetItemChilds( item ) )
						{
							AddTarget( targets, childItem.Filename, TargetKind.File, false );
						}
						break;
					}
					case ItemType.ProjectItem:
					{
						// The project item itself is not added; only those of its children whose
						// type is Child are added.
						foreach( SelectedItemInfo childItem in ctx.VisualStudio.SolutionExplorer.GetItemChilds( item ) )
						{
							if( childItem.ItemType == ItemType.Child )
							{
								AddTarget( targets, childItem.Filename, TargetKind.File, false );
							}
						}
						break;
					}
				}
			}

			return GetTargetsArray( targets );
		}
	}
}
