/*
 * Abstracts the editor's text layer. An ITextView wraps an opaque Internal object, and
 * ITextManager maps views to buffers, reads the caret, the selection and the visible lines, and
 * moves or activates views. Its events report views and buffers being created or destroyed, line
 * ranges changing, and documents changing dirty state or closing without save. GetSelection and
 * GetVisibleLines return their results through out parameters.
 */
using System;

namespace PriveLix.VS.Interface
{
    public interface ITextView
    {
        object Internal { get; }
    }

    public interface ITextManager
    {
        ITextBuffer[] GetBuffers();

        int GetMarkerColor( MarkerType markerType );
        ITextBuffer GetBufferForView( ITextView textView );
        Guid GetKeyBindings( ITextView textView );
        ITextView GetActiveView();
        TextPosition GetCaretPosition( ITextView textView );

        void GetSelection( ITextView textView, out TextPosition startSel, out TextPosition stopSel );

        void GetVisibleLines( ITextView textView, out int startLine, out int endLine );
        void EnsureLinesVisible( ITextView textView, int startLine, int endLine );

        void ActivateView( ITextView textView );

        int[] MarkerTypesMapping { get; }

        void NavigateToLineAndColumn(ITextView textView, int line, int column);
        bool IsOverviewMarginEnabled { get; set; }

        event ViewEventHandler ViewCreated;
        event ViewEventHandler ViewDestroyed;
        event BufferEventHandler BufferCreated;
        event BufferEventHandler BufferDestroyed;
        event BufferChangedEventHandler BufferChanged;
        event DocDirtyChangedEventHandler DocDirtyChanged;
        event DocClosedNoSaveEventHandler DocClosedNoSave;
    }

}
