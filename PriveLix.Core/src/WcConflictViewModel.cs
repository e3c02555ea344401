/*
 * Holds the state of a working-copy conflict prompt: the knowledge-base link it shows, a
 * do-not-show-again flag that raises change notifications, and whether the prompt was accepted.
 */
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class WcConflictViewModel : ObservableObject, IWcConflictViewModel
    {
        public string KnowledgeBaseArticleLink { get; }

        private bool doNotShowAgain;
        public bool DoNotShowAgain
        {
            get { return doNotShowAgain; }
            set { SetProperty(ref doNotShowAgain, value); }
        }

        public bool Accepted { get; set; }


        public WcConflictViewModel(string link)
        {
            KnowledgeBaseArticleLink = link;
            doNotShowAgain = false;
            this.Accepted = false;
        }
    }
}
