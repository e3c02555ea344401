/*
 * Carries the solution choices to display and the chosen one. The list is kept by reference, and
 * Result stays null until something sets it.
 */
using System.Collections.Generic;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class SelectSolutionViewModel : ObservableObject, ISelectSolutionViewModel
    {
        public List<ISelectSolutionItem> Items { get; }

        public ISelectSolutionItem? Result { get; set; }


        public SelectSolutionViewModel(List<ISelectSolutionItem> items)
        {
            this.Items = items;
            this.Result = null;
        }
    }
}
