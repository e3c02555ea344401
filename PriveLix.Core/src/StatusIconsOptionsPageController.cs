/*
 * Binds the status icons options page to the stored icon style: ActivatePage loads the style onto
 * the page, and the SaveChanges handler stores it back. The IVisualStudioStatusIcons dependency is
 * touched only when the style actually changes.
 */
using PriveLix.UI;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    internal class StatusIconsOptionsPageController
    {
        private readonly IVisualStudioStatusIcons visualStudioStatusIcons;
        private readonly IOptionsAccessor optionsAccessor;
        private readonly StatusIconsOptionsPage page;

        public StatusIconsOptionsPageController(IVisualStudioStatusIcons visualStudioStatusIcons, IOptionsAccessor optionsAccessor, StatusIconsOptionsPage page)
        {
            this.visualStudioStatusIcons = visualStudioStatusIcons;
            this.optionsAccessor = optionsAccessor;
            this.page = page;

            page.SaveChanges += OnSaveChanges;
        }


        public void ActivatePage()
        {
            page.StatusIconsStyle = optionsAccessor.GetStatusIconsStyle();
        }

        /// <summary>
        /// A changed style is persisted and pushed to the icons at once. High contrast is switched
        /// on only for StatusIconsStyle.HighContrast and off for any other style. The handler
        /// always returns true.
        /// </summary>
        private bool OnSaveChanges(BaseOptionsPage sender)
        {
            StatusIconsStyle oldStatusIconsStyle = optionsAccessor.GetStatusIconsStyle();
            StatusIconsStyle newStatusIconsStyle = page.StatusIconsStyle;
            if (oldStatusIconsStyle != newStatusIconsStyle)
            {
                optionsAccessor.SetStatusIconsStyle(newStatusIconsStyle);
                this.visualStudioStatusIcons.SetHighContrastIcons(StatusIconsStyle.HighContrast == newStatusIconsStyle);
            }
            return true;
        }
    }
}
