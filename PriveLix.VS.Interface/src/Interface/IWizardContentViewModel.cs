using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriveLix.VS.Interface
{
    /// <summary>
    /// The model behind a wizard's pages: what it will do (summary), and doing it.
    /// </summary>
    public interface IWizardContentViewModel
    {
        IOperationStatusViewModel CreateApplyStatusViewModel();

        Task ApplyToModelAsync(IOperationStatusViewModel viewModel);

        IEnumerable<IWizardSummaryItemViewModel> GetSummary();
    }
}
