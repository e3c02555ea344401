/*
 * Model of the dialog that sets a working-copy root, either automatically (AutomaticRelpath) or by
 * hand (ManualRelpath, Browse); CommitChanges applies the chosen setting.
 */
using System;
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    public interface IConfigureWcRootViewModel : INotifyPropertyChanged
    {
        bool IsAutomaticMode { get; }

        string AutomaticRelpath { get; }

        string ManualRelpath { get; set; }

        string MoreInformationLink { get; }

        bool CommitChanges();

        void Browse(IntPtr parentHandle);

        bool ChangeMode(bool enableAutomaticMode);
    }
}
