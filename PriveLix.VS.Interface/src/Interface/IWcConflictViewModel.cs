/*
 * Model of the working-copy conflict dialog: a help link, the user's accept choice and a
 * don't-show-again choice.
 */
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    public interface IWcConflictViewModel : INotifyPropertyChanged
    {
        string KnowledgeBaseArticleLink { get; }

        bool DoNotShowAgain { get; set; }

        bool Accepted { get; set; }
    }
}
