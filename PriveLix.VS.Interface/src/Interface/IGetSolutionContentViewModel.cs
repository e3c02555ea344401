/*
 * Model of the wizard that gets a solution from a repository. The user picks a repository URL, a
 * solution name and a location, and SetWcRoot and ValidateWcRoot set and check the working-copy
 * root from these. The inherited IWizardContentViewModel members apply the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace PriveLix.VS.Interface
{
    public interface IGetSolutionContentViewModel : INotifyPropertyChanged, IWizardContentViewModel
    {
        string[] RepositoryUrlList { get; }

        string RepositoryUrl { get; set; }

        string SolutionName { get; set; }

        string SolutionLocation { get; set; }

        string WcRoot { get; }

        bool WellFormedWcRoot { get; }

        bool WcStorePristine { get; set; }

        string RepositoryUrlLink { get; }

        string WorkingCopyLocationLink { get; }

        string WorkingCopySettingsLink { get; }

        GetSolutionResult Result { get; }

        /// <summary>
        /// Reports progress through the status model passed in, which also carries the cancellation
        /// token.
        /// </summary>
        Task CheckRepositoryUrlAsync(IOperationStatusViewModel viewModel);

        void SetWcRoot(string newSolutionName, string newSolutionLocation, bool validated);

        void ValidateWcRoot();

        void BrowseRepository();

        void BrowseLocation(IntPtr parentHandle);
    }
}
