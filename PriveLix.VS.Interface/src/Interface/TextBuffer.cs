using System;

namespace PriveLix.VS.Interface
{
    public interface ILockedTextBuffer : IDisposable
    {
        int GetLineCount();

        int GetLineLength( int line );
        string GetLine( int line, out EolType eolType );

        string GetDocumentPath();
        System.Text.Encoding GetEncoding();
        System.Guid GetLangServiceID();

        ICompoundAction OpenCompoundAction( string name );

        bool IsDiskFile();

        void SetMarkers( Marker[] markers );
        void SetIncrementalMarkers( Marker[] markers );

        bool CanReplaceLines( int startLine,
                              int startPos,
                              int stopLine,
                              int stopPos,
                              int newLen );

        void ReplaceTextLines( int startLine,
                               int startPos,
                               int stopLine,
                               int stopPos,
                               string origText );
    }

    public interface ICompoundAction : IDisposable
    {
        void Close();
    }

    public interface ITextBuffer
    {
        ITextView[] GetViews();
        ILockedTextBuffer GetReadLock();

        /// <summary>
        /// Suppress buffer events
        /// 
        /// IMPORTANT: This is local for _this_ TextBuffer object. This means it is valid only
        /// until currently locked TextBuffer object is Disposed.
        /// </summary>
        void SuppressTrackChanges( bool suppress );

        /// <summary>
        /// The document the buffer shows, or null for a buffer without one (output and console panes).
        /// </summary>
        ITextDocument Document { get; }

        ITextBufferSnapshot GetCurrentSnapshot();
    }
}
