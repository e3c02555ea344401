/*
 * Holds a name and a value, both set once by the constructor and read-only afterwards.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class WizardSummaryItemViewModel : IWizardSummaryItemViewModel
    {
        public string Name { get; }

        public string Value { get; }

        public WizardSummaryItemViewModel(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
