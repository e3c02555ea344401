using System.Threading;
using System.Threading.Tasks;
using PriveLix.Subversion;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public delegate void SetLineDelegate(int line, string text);

    public interface IOperationExecutorSite
    {
        IOutputWindow OutputWindow {get;}

        void ShowErrorMessageBox(string text);
        
        void SetProgress(int lineNumber, string lineText);

        // The newer operations (UpdateTask, CleanupTask, SwitchViewModel, ...): the progress line,
        // the bytes transferred since the last call, the status bar, and the host's prompts.
        void SetProgress(string text);

        void ReportProgress(long progressDelta);

        void SetStatusText(string text);

        SvnAuthCallbacks SvnAuthCallbacks { get; }

        Task<IUIFactory> GetUIFactoryAsync(CancellationToken cancellationToken);

        IThreadHelper ThreadHelper { get; }
    }
}
