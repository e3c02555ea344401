using System;
using System.Collections.Generic;
using System.Text;
using PriveLix.VS.Interface;
using ManagedSVN;
using System.Collections;

namespace PriveLix.Core
{

	/// <summary>
	/// Builder of marks for editor content given a particular document.
	/// </summary>
	public class MarkerBuilder
	{
		/// <summary>
		/// Calculates marks for content of a document.
		/// </summary>
		/// <param name="textBuffer">The text buffer that contains current content.</param>
		/// <param name="fileContentProvider">File content provider</param>
		/// <param name="statusProvider">Status provider for given buffer.</param>
		/// <param name="client">Client that can calculate diff between pristine and modified contents.</param>
		public static PriveLix.VS.Interface.Marker[] BuildMarkers(
			ITextBuffer textBuffer,
			IFileContentProvider fileContentProvider,
			IBufferContentProvider bufferContentProvider,
			IStatusProvider statusProvider,
			Client client )
		{
			string documentPath;
			using( ILockedTextBuffer textBufferLock = textBuffer.GetReadLock() )
			{
				if( !textBufferLock.IsDiskFile() )
					return new Marker[ 0 ];
				documentPath = textBufferLock.GetDocumentPath();
			}

			// Always correct the casing of the path to prevent possible mismatches of paths when 
			// working with normalization based hash tables. Note that however, using different path casings is not so
			// danger and problematic as using different leading separator of the path  (which can cause svn failures).
			documentPath = FileNameCaseResolver.CorrectPath(documentPath);
			
			RawStatus status = statusProvider.GetActualStatus( documentPath );
			if( !QuickDiffPathStatusHelper.IsPathVersioned( status ) )
				return new Marker[ 0 ];

			Client.EolStyle eol = GetEolStyle( client, documentPath );
			string[] keywords = GetKeywords( client, documentPath );

			LineData[] modifiedContent;
			Encoding encoding;
			using( ILockedTextBuffer textBufferLock = textBuffer.GetReadLock() )
			{
				modifiedContent = bufferContentProvider.GetBufferContent( textBufferLock );
				encoding = textBufferLock.GetEncoding();
			}

			modifiedContent = ContentNormalizer.NormalizeKeywords( modifiedContent, keywords );
			LineData[] originalContent;
			if( statusProvider.HasEmptyPristineFile( documentPath, false ) )
			{
				originalContent = new LineData[ 0 ];
			}
			else
			{
				originalContent = fileContentProvider.GetPristineContent( client, documentPath, encoding );
			}

			LineDataComparer comparer = new LineDataComparer( eol == Client.EolStyle.Native );
			Diff.DiffChunk[] chunks = Diff.GetDiff( originalContent, modifiedContent, comparer );
			
			Marker[] markers = Convert( chunks, originalContent );
			return markers;
		}
		
		/// <summary>
		/// Calculates marks between the pristine content and the content of a buffer snapshot, both read
		/// already (the newer quick diff reads them through SvnClient and ITextBufferSnapshot).
		/// </summary>
		public static PriveLix.VS.Interface.Marker[] BuildMarkers( IReadOnlyList<LineData> originalContent, IReadOnlyList<LineData> modifiedContent, bool compareEol )
		{
			LineData[] original = new List<LineData>( originalContent ).ToArray();
			LineDataComparer comparer = new LineDataComparer( compareEol );
			Diff.DiffChunk[] chunks = Diff.GetDiff( original, new List<LineData>( modifiedContent ).ToArray(), comparer );

			return Convert( chunks, original );
		}

		/// <summary>
		/// Comparer for line data. Provides lines comparing for marker builder.
		/// </summary>
		class LineDataComparer : IDiffTokenComparer, IComparer, IEqualityComparer
		{
			readonly bool compareEolStyle;

			/// <summary>
			/// Creates new comparer for line data.
			/// </summary>
			/// <param name="compareEolStyle"><c>true</c> if eol style should be compared.</param>
			public LineDataComparer( bool compareEolStyle )
			{
				this.compareEolStyle = compareEolStyle;
			}

			#region IComparer Members

			/// <summary>
			/// Determines whether the specified objects are equal.
			/// </summary>
			/// <param name="a">The source of the objects to compare.</param>
			/// <param name="b">The target of the objects to compare.</param>
			/// <returns></returns>
			public int Compare( object a, object b )
			{
				LineData aLineData = ( LineData )a;
				LineData bLineData = ( LineData )b;

				int compareResult = String.Compare( aLineData.Text, bLineData.Text );
				if( compareResult == 0 && compareEolStyle )
				{
					if( aLineData.EolType > bLineData.EolType )
						compareResult = 1;
					else if( aLineData.EolType < bLineData.EolType )
						compareResult = -1;
				}
				return compareResult;
			}

			bool IEqualityComparer.Equals( object a, object b )
			{
				return this.Compare( a, b ) == 0;
			}

			int IEqualityComparer.GetHashCode( object obj )
			{
				LineData line = ( LineData )obj;
				return line.Text.GetHashCode();
			}

			#endregion
		}

		static PriveLix.VS.Interface.Marker[] Convert( Diff.DiffChunk[] chunks, LineData[] content )
		{
			List<Marker> result = new List<Marker>( chunks.Length );
			for( int i = 0; i != chunks.Length; ++i )
			{
				Diff.DiffChunk chunk = chunks[ i ];
				if( chunk.Type == Diff.DiffChunk.ChunkType.DiffModified )
				{
					long posStart = chunk.ModifiedStart;
					long posEnd = posStart + chunk.ModifiedLength - 1;
					long contStart = chunk.OriginalStart;
					long contEnd = contStart + chunk.OriginalLength - 1;
					MarkerType type;
					LineData[] markerContent;

					if( chunk.ModifiedLength > 0 )
					{
						if( chunk.OriginalLength == 0 )
						{
							type = MarkerType.InsertedContent;
							markerContent = new LineData[ 0 ];
						}
						else
						{
							type = MarkerType.UpdatedContent;

							// Copy original content
							markerContent = new LineData[ contEnd - contStart + 1 ];
							for( long currentContentIndex = contStart; currentContentIndex <= contEnd; ++currentContentIndex )
							{
								markerContent[ currentContentIndex - contStart ] =
									content[ ( int )currentContentIndex ];
							}
						}
					}
					else
					{
						type = MarkerType.DeletedContent;
						posEnd = posStart;

						// Copy original content
						markerContent = new LineData[ contEnd - contStart + 1 ];
						for( long currentContentIndex = contStart; currentContentIndex <= contEnd; ++currentContentIndex )
						{
							markerContent[ currentContentIndex - contStart ] =
								content[ ( int )currentContentIndex ];
						}
					}

					result.Add( new Marker( type, ( int )posStart, ( int )posEnd, ( int )contStart, ( int )contEnd, markerContent ) );

				}
			}

			return result.ToArray();
		}

		static string[] GetKeywords( Client client, string documentPath )
		{
			string keywords = client.GetProperty( documentPath, "svn:keywords" );
			if( keywords == null )
				return new string[ 0 ];

			return client.GetKeywords( keywords );
		}

		static Client.EolStyle GetEolStyle( Client client, string documentPath )
		{
			string eolValue = client.GetProperty( documentPath, "svn:eol-style" );
			Client.EolStyle style = default( Client.EolStyle );
			string eol = null;
			Client.GetEolStyleFromValue( out style, out eol, eolValue );
			return style;
		}
	}
}
