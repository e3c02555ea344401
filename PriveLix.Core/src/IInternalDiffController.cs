/*
 * Declares the command side and the controller side of an internal diff viewer. The executor
 * checks availability, opens a diff for a file (synchronously, for a text view, or as a
 * cancellable Task with a site) and steps between differences. The controller is connected to the
 * diff service, status provider and Visual Studio.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ManagedSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IInternalDiffCommandExecutor
    {
        bool IsDiffAvailable(string filePath);

        void ShowDiff(string filePath);
        void ShowDiff(string filePath, ITextView activeTextView);

        // The newer commands' form (PendingChangesOpenCommand), run by ModalOperationSite.Execute.
        Task ShowDiffAsync(IOperationExecutorSite site, string filePath, CancellationToken cancellationToken);

        bool IsGoToAvailable { get; }
        void GoToNextDifference();
        void GoToPreviousDifference();
    }


    public interface IInternalDiffController
    {
        void Connect(IInternalDiffService internalDiffService, IStatusProvider statusProvider, IVisualStudio visualStudio);
        void Disconnect();

        IEnumerable<string> GetPathsForOpenedDiffWindows();

        /// <summary>
        /// Returns whether the frame is a diff window and, through the out parameter, the file path
        /// it stands for.
        /// </summary>
        bool IsDiffWindow(IWindowFrame windowFrame, out string logicalFilePath);
        void ReflectDocumentChanges(string documentPath);
    }

}
