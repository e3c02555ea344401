/*
 * Declares the caption, description and Next button text for a wizard page.
 */
namespace PriveLix.Core
{
    public interface IWizardPage
    {
        string PageCaption { get; }
        string PageDescription { get; }
        string NextButtonCaption { get; }
    }
}
