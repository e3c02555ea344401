/*
 * Holds a switch-conflict dialog's state: a help link, a change-notifying do-not-show-again
 * choice, and whether the user accepted.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class SwitchConflictViewModel : ViewModelBase, ISwitchConflictViewModel
    {
        private bool doNotShowAgain;

        public string KnowledgeBaseArticleLink
        {
            get { return "https://www.product-help.example/go/1018"; }
        }

        public bool DoNotShowAgain
        {
            get { return this.doNotShowAgain; }
            set { SetProperty(ref this.doNotShowAgain, value); }
        }

        /// <summary>
        /// Plain property with no change notification; both flags start false.
        /// </summary>
        public bool Accepted { get; set; }

        public SwitchConflictViewModel()
        {
            this.doNotShowAgain = false;
            this.Accepted = false;
        }
    }
}
