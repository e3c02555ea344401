using System;
using System.Collections.Generic;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	/// <summary>
	/// Mixin that disables reload of files after working copy operations.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Visual Studio might show a "File changed on disk" message when we 
	/// save all pending changes at begining of "Rename" opertion, and rename file on disk then.
	/// </para>
	/// <para>
	/// To prevent this situation, we disable a file reload after WC operations,
	/// which update a disk status.
	/// </para>
	/// </remarks>
	public class FileReloadDisableMixin : IFileOperationsExecutor
	{
		private readonly IFileOperationsExecutor inner;
		private readonly IVisualStudio visualStudio;

		/// <summary>
		/// Constructor for FileReloadDisableMixin.
		/// </summary>
		/// <param name="inner">Original file operations executor.</param>
		/// <param name="visualStudio">A Visual Studio instance.</param>
		public FileReloadDisableMixin( IFileOperationsExecutor inner, IVisualStudio visualStudio )
		{
			this.inner = inner;
			this.visualStudio = visualStudio;
		}

		#region IFileOperationsExecutor Members

		/// <inheritdoc />
		public bool QueryRemove( params NodeWithResult[] nodePairs )
		{
			return inner.QueryRemove( nodePairs );
		}

		/// <inheritdoc />
		public void Remove( params Node[] nodes )
		{
			inner.Remove( nodes );
		}

		/// <summary>
		/// Calls <c>QueryCopy</c> of original file operations executor.
		/// </summary>
		public bool QueryCopy( params NodePairWithResult[] nodePairs )
		{
			return inner.QueryCopy( nodePairs );
		}

		/// <summary>
		/// Re-raises of a disable file reload as in case with <c>AfterRename</c>.
		/// </summary>
		/// <seealso cref="FileReloadDisableMixin.AfterRename"/>
		public void AfterCopy( params NodePair[] nodePair )
		{
			using( visualStudio.DisableFileReload() )
				inner.AfterCopy( nodePair );
		}
		
		/// <summary>
		/// Calls <c>QueryRename</c> of original file operations executor.
		/// </summary>
		public bool QueryRename( params NodePairWithResult[] nodePairs )
		{
			return inner.QueryRename( nodePairs );
		}

		/// <summary>
		/// Re-raises of a disable file reload as in case with <c>AfterAdd</c>.
		/// </summary>
		/// <seealso cref="FileReloadDisableMixin.AfterAdd"/>
		public void AfterRename( params NodePair[] nodePair )
		{
			using( visualStudio.DisableFileReload() )
				inner.AfterRename( nodePair );
		}

		/// <summary>
		/// Re-raises AfterAdd operation with <c>DisableFileReload</c> option.
		/// </summary>
		/// <seealso cref="IVisualStudio.DisableFileReload"/>
		/// <seealso cref="IScopeDisposer"/>
		public void AfterAdd( params Node[] nodes )
		{
			using( visualStudio.DisableFileReload() )
				inner.AfterAdd( nodes );
		}

		/// <summary>
		/// Calls <c>QueryAdd</c> of original file operations executor.
		/// </summary>
		/// <seealso cref="IFileOperationsExecutor.QueryAdd"/>
		public bool QueryAdd( params NodeWithResult[] nodes )
		{
			return inner.QueryAdd( nodes );
		}

		/// <summary>
		/// Calls <c>AfterProjectAdded</c> of original file operations executor.
		/// </summary>
		public void AfterProjectAdded( string projectFileName, string[] projectFiles, string[] sccSpecialFiles, Guid projectType )
		{
			inner.AfterProjectAdded( projectFileName, projectFiles, sccSpecialFiles, projectType );
		}

		/// <summary>
		/// Sets a working copy root.
		/// </summary>
		public void SetWorkingCopyRoot( string wcroot )
		{
			inner.SetWorkingCopyRoot( wcroot );
		}

		#endregion
	}
}
