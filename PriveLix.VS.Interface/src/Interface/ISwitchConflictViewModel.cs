/*
 * Bindable switch-conflict notice state: a help link, a do-not-show-again choice, and a write-only
 * acceptance flag.
 */
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
  public interface ISwitchConflictViewModel : INotifyPropertyChanged
  {
    string KnowledgeBaseArticleLink { get; }

    bool DoNotShowAgain { get; set; }

    bool Accepted { set; }
  }
}
