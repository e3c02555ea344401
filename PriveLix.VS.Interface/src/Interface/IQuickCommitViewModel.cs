/*
 * Model of the quick-commit dialog for one file: the log message with recent messages, spell-check
 * and size settings, commit progress, and the saved window placement.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace PriveLix.VS.Interface
{
    public interface IQuickCommitViewModel : INotifyPropertyChanged
    {
        string FileName { get; }

        string WcRootURL { get; }

        string LogMessage { get; set; }

        string ProgressMessage { get; }

        bool CommitInProgress { get; }

        IReadOnlyList<string> RecentMessages { get; }

        bool CommitSucceeded { get; }

        bool SideBySideView { get; set; }

        int LogMinSize { get; }

        int LogWidthMarker { get; }

        bool LogSpellCheckEnabled { get; }

        string LogSpellCheckLanguage { get; }

        WindowPlacement GetWindowPlacement();

        void SetWindowPlacement(WindowPlacement windowPlacement);

        /// <summary>
        /// Starts the commit; CommitInProgress, ProgressMessage and CommitSucceeded expose its
        /// state to the view.
        /// </summary>
        Task CommitAsync();

        void CancelCommit();

        void ShowLog();
    }
}
