/*
 * Binds a code-review options page to the stored options. The constructor hooks the page's
 * SaveChanges event. ActivatePage copies the stored pending-changes double-click action and
 * quick-diff flag onto the page, and OnSaveChanges writes them back. The page shows stored values
 * only after ActivatePage has run.
 */
using PriveLix.UI;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    internal class CodeReviewOptionsPageController
    {
        private readonly IVisualStudio visualStudio;
        private readonly IOptionsAccessor optionsAccessor;
        private readonly CodeReviewOptionsPage page;

        public CodeReviewOptionsPageController(IVisualStudio visualStudio, IOptionsAccessor optionsAccessor, CodeReviewOptionsPage page)
        {
            this.visualStudio = visualStudio;
            this.optionsAccessor = optionsAccessor;
            this.page = page;
            page.SaveChanges += OnSaveChanges;
        }


        public void ActivatePage()
        {
            page.PendingChangesDoubleClickAction = optionsAccessor.GetPendingChangesDoubleClickAction();
            page.QuickDiffEnabled = optionsAccessor.IsQuickDiffEnabled();
        }

        /// <summary>
        /// Writes only the values that differ from the stored ones, so an unchanged page causes no
        /// setter call. It always returns true, because nothing is validated here.
        /// </summary>
        private bool OnSaveChanges(BaseOptionsPage sender)
        {
            if (optionsAccessor.GetPendingChangesDoubleClickAction() != page.PendingChangesDoubleClickAction)
                optionsAccessor.SetPendingChangesDoubleClickAction(page.PendingChangesDoubleClickAction);

            if (optionsAccessor.IsQuickDiffEnabled() != page.QuickDiffEnabled)
                optionsAccessor.SetQuickDiffEnabled(page.QuickDiffEnabled);

            return true;
        }
    }
}
