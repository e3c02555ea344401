/*
 * Model of the solution picker: the items to show, and the chosen one in Result.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    public interface ISelectSolutionViewModel : INotifyPropertyChanged
    {
        List<ISelectSolutionItem> Items { get; }

        ISelectSolutionItem Result { get; set; }
    }
}
