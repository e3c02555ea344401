/*
 * Declares the quick diff command executor and its controller. The executor moves between markers,
 * reverts a block or the whole file, commits a selection and maps a buffer line to the pristine
 * line, with a property to check availability for each action. The controller is connected to a
 * text manager, status provider, Visual Studio and edited status holder. It then receives buffer,
 * view and document lifecycle calls and path invalidations.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IQuickDiffCommandExecutor
    {
        bool IsGoToAvailable { get; }
        void GoToNextMarker();
        void GoToPreviousMarker();
        /// <summary>
        /// Unlike the other navigation calls, this one takes the text view explicitly.
        /// </summary>
        void GoToFirstActualMarker(ITextView textView);

        bool IsRevertAvailable { get; }
        void RevertChangedBlock();

        bool IsRevertAllFileAvailable { get; }
        void RevertAllFile();

        bool HasSelection { get; }

        bool IsCommitSelectionAvailable { get; }
        void CommitSelection(CommandContext context);

        /// <summary>The line of the pristine text that the buffer's line stands for, or null when the buffer has no quick diff.</summary>
        int? MapLineToOriginal(ITextBuffer textBuffer, int line, System.Threading.CancellationToken cancellationToken);
    }

    public interface IQuickDiffController
    {
        void Connect(ITextManager manager, IStatusProvider statusProvider, IVisualStudio visualStudio, IEditedStatusHolder editedStatusHolder);
        void Disconnect();

        void Invalidate();

        void InvalidatePaths(string[] paths, bool fullRefresh);

        void BufferCreated(ITextBuffer textBuffer);
        void BufferDestroyed(ITextBuffer textBuffer);

        /// <summary>
        /// startLine and stopLine bound the lines that changed in the buffer.
        /// </summary>
        void BufferChanged(ITextBuffer textBuffer, int startLine, int stopLine);

        void ViewCreated(ITextView textView);
        void ViewDestroyed(ITextView textView);

        void OnDocDirtyChanged(string docFileName, bool dirty);
        void OnDocClosed(string docFileName);
    }
}
