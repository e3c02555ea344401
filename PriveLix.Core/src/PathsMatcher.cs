using System;
using System.Collections;
using System.Collections.Generic;

using PriveLix.Utils;
using System.IO;

namespace PriveLix.Core
{
	/// <summary>
	/// Matches paths from source items with paths from target items.
	/// </summary>
	public class PathsMatcher
	{
		/// <summary>
		/// Matches all paths from source with paths from targets.
		/// </summary>
		/// <remarks>
		/// Sources paths may be combined with target paths in one-to-many combination.
		/// </remarks>
		public static Hashtable Match(string[] sources, string[] targets)
		{
			Hashtable theResult = RemoveCopyOf( ref sources, ref targets );
			string[] normalizedTargets = NormalizeTargets( sources, targets );

			Hashtable theOthersResult = new Hashtable();
			string targetsRoot = new PathWood( normalizedTargets ).GetMaxDominator();
			if( targetsRoot != null )
			{
				foreach( string sourcePath in sources )
				{
					string targetPath = GetTargetPath( sourcePath, targetsRoot );
					theOthersResult.Add( sourcePath, targetPath );
				}
			}

			foreach( string sourcePath in theResult.Keys )
				theOthersResult[ sourcePath ] = theResult[ sourcePath ];

			return theOthersResult;
		}

		private static Hashtable RemoveCopyOf( ref string[] sources, ref string[] targets )
		{
			Hashtable result = new Hashtable();
			bool found;
			do
			{
				found = false;
				List<string> processedItems = new List<string>();
				foreach( string sourcePath in sources )
				{
					string sourceDir = FileUtils.GetParentName( sourcePath );
					string sourceItemName = FileUtils.GetFileName( sourcePath );

					string[] localTargets = FindLocalTargets( targets, sourceDir );
					string[] copyTargets = FindCopyOf( localTargets, sourceItemName );
					if( copyTargets.Length == 1 )
					{
						result[ sourcePath ] = copyTargets[ 0 ];
						found = true;
						processedItems.Add( sourcePath );

						targets = RemoveItems( targets, copyTargets );
					}
				}

				sources = RemoveItems( sources, processedItems );
			} while( found );

			return result;
		}

		private static string[] RemoveItems( string[] sources, ICollection<string> removeIt )
		{
			List<string> items = new List<string>( sources );
			foreach( string item in removeIt )
			{
				items.Remove( item );
			}

			return items.ToArray();
		}

		private static string[] FindCopyOf( string[] targets, string source )
		{
			List<string> result = new List<string>();

			foreach( string target in targets )
			{
				string targetItemName = FileUtils.GetFileName( target );
				if( targetItemName.EndsWith( source ) && targetItemName.Length > source.Length )
				{
					result.Add( target );
					continue;
				}

				string sourceName = Path.GetFileNameWithoutExtension( source );
				string sourceExt = Path.GetExtension( source );
				string targetName = Path.GetFileNameWithoutExtension( targetItemName );
				string targetExt = Path.GetExtension( targetItemName );
				if( targetName.StartsWith( sourceName ) &&
					targetExt == sourceExt &&
					targetItemName.Length > source.Length )
				{
					result.Add( target );
					continue;
				}
			}

			return result.ToArray();
		}

		private static string[] FindLocalTargets( string[] targets, string dir )
		{
			List<string> localTargets = new List<string>();

			foreach( string target in targets )
			{
				string targetDirName = FileUtils.GetParentName( target );
				if( FileUtils.ArePathsEqual( targetDirName, dir ) )
				{
					localTargets.Add( target );
				}
			}

			return localTargets.ToArray();
		}

		/// <summary>
		/// Brings targets paths to base from which we can continue linear overlapping.
		/// </summary>
		private static string[] NormalizeTargets( string[] sources, string[] targets )
		{
			List<string> result = new List<string>( targets );

			// Check: if all items are hitted by overlapping - don't remove more
			while( !AllSourcesHitted( sources, result ) && // Check: source items are not hitted with target items
				result.Count > 1 && // Check: we should not use last element 
				new PathWood( result ).GetWoodRoots().Length == 1 ) // Check: if target has only one root element
			{
				result.Remove( new PathWood( result ).GetWoodRoots()[ 0 ] );
			}

			return result.ToArray();
		}

		private static bool AllSourcesHitted( string[] sources, IEnumerable<string> targets )
		{
			string targetsRoot = new PathWood( targets ).GetMaxDominator();
			if( targetsRoot == null && sources.Length > 0 )
				return false;
			foreach( string sourcePath in sources )
			{
				string mappedSourcePath = GetTargetPath( sourcePath, targetsRoot );

				// We have to compare mappedSourcePath (corrected source) and targets (not corrected
				// due to we can have lcoal and tself target paths, but we don't have to correct
				// casing here
				bool found = false;
				foreach( string targetPath in targets )
				{
					if( FileUtils.ArePathsEqual( mappedSourcePath, targetPath ) )
					{
						found = true;
						break;
					}
				}

				if( !found )
					return false;
			}

			return true;
		}

		private static string GetTargetPath( string source, string targetRoot )
		{
			string sourceItemName = FileUtils.GetFileName( source );
			string targetPath = Path.Combine( targetRoot, sourceItemName );
			return targetPath;
		}
	}
}
