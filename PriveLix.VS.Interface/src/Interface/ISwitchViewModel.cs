/*
 * Model of the switch dialog for one working-copy root: the target URL and browsing for it, the
 * conflicts, the saved window width, and Switch, which carries it out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    public interface ISwitchViewModel : INotifyPropertyChanged
    {
        string WcRootPath { get; }

        string URL { get; set; }

        bool WcChanged { get; }

        double GetWindowWidth();

        void SetWindowWidth(double width);

        IReadOnlyCollection<string> GetConflicts();

        bool Browse(IntPtr parentHandle);

        void Switch();
    }
}
