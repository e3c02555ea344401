/*
 * Model of the credentials prompt for one realm; CredentialsProvided carries the dialog's outcome
 * back to the caller.
 */
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    public interface IPromptCredentialsViewModel : INotifyPropertyChanged
    {
        string Realm { get; }

        string UserName { get; set; }

        string Password { get; set; }

        bool MaySave { get; set; }

        bool CredentialsProvided { get; set; }
    }
}
