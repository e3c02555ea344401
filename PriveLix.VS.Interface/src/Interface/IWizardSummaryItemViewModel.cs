/*
 * One name-and-value line of a wizard's summary.
 */
namespace PriveLix.VS.Interface
{
    public interface IWizardSummaryItemViewModel
    {
        string Name { get; }

        string Value { get; }
    }
}
