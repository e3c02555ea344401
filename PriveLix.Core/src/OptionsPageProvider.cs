/*
 * Answers the host's RequestOptionPage event with a Windows Forms control for the requested page
 * type. Connect subscribes and Disconnect unsubscribes, then disposes whichever pages exist. Pages
 * and their controllers are built on the first request for that type and reused on later requests.
 * The General page is driven by two controllers that share one control. The injected services are
 * handed to the controllers when they are built.
 */
using System.Windows.Forms;
using PriveLix.TSVN;
using PriveLix.UI;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// Hands Visual Studio the controls of the PriveLix pages in Tools > Options (General and
    /// Code Review; the General page also holds the status icon style). Each page is made once, with its controller, and reloaded from the options
    /// each time Visual Studio asks for it.
    /// </summary>
    public class OptionsPageProvider
    {
        private readonly IVisualStudio visualStudio;
        private readonly IVisualStudioStatusIcons visualStudioStatusIcons;
        private readonly IProtector protector;
        private readonly ITortoiseSvnClient tortoiseSvnClient;
        private readonly IOptionsAccessor optionsAccessor;

        /// <summary>
        /// Null until the first General request, and null again after Disconnect. The two General
        /// controllers are not cleared there, but a later request sees the null page and builds a
        /// fresh page with new controllers.
        /// </summary>
        private GeneralOptionsPage generalPage;
        private GeneralOptionsPageController generalController;
        private StatusIconsOptionsPageController statusIconsController;
        /// <summary>
        /// Follows the same lifetime as generalPage: it is disposed and nulled by Disconnect, then
        /// rebuilt together with its controller on the next request.
        /// </summary>
        private CodeReviewOptionsPage codeReviewPage;
        private CodeReviewOptionsPageController codeReviewController;

        public OptionsPageProvider(IVisualStudio visualStudio, IVisualStudioStatusIcons visualStudioStatusIcons, IProtector protector,
            ITortoiseSvnClient tortoiseSvnClient, IOptionsAccessor optionsAccessor)
        {
            this.visualStudio = visualStudio;
            this.visualStudioStatusIcons = visualStudioStatusIcons;
            this.protector = protector;
            this.tortoiseSvnClient = tortoiseSvnClient;
            this.optionsAccessor = optionsAccessor;
        }

        public void Connect()
        {
            this.visualStudio.RequestOptionPage += OnRequestOptionPage;
        }

        /// <summary>
        /// Unsubscribing comes first, so the handler stops handing out pages before they are
        /// disposed. Each page is disposed only if it was created.
        /// </summary>
        public void Disconnect()
        {
            this.visualStudio.RequestOptionPage -= OnRequestOptionPage;

            if (this.generalPage != null)
            {
                this.generalPage.Dispose();
                this.generalPage = null;
            }
            if (this.codeReviewPage != null)
            {
                this.codeReviewPage.Dispose();
                this.codeReviewPage = null;
            }
        }

        private Control OnRequestOptionPage(OptionsPageType type)
        {
            switch (type)
            {
                case OptionsPageType.General:
                    if (this.generalPage == null)
                    {
                        this.generalPage = new GeneralOptionsPage();
                        this.generalController = new GeneralOptionsPageController(this.visualStudio, this.tortoiseSvnClient,
                            this.optionsAccessor, this.generalPage);
                        // This controller is given the same generalPage instance as the General
                        // controller, so both sets of settings live on one control.
                        this.statusIconsController = new StatusIconsOptionsPageController(this.visualStudioStatusIcons,
                            this.optionsAccessor, this.generalPage);
                    }
                    // Activation runs on every request, not only the first. The General controller
                    // always activates before the status icons controller.
                    this.generalController.ActivatePage();
                    this.statusIconsController.ActivatePage();
                    return this.generalPage;

                case OptionsPageType.CodeReview:
                    if (this.codeReviewPage == null)
                    {
                        this.codeReviewPage = new CodeReviewOptionsPage();
                        this.codeReviewController = new CodeReviewOptionsPageController(this.visualStudio, this.optionsAccessor,
                            this.codeReviewPage);
                    }
                    this.codeReviewController.ActivatePage();
                    return this.codeReviewPage;

                // Any other page type gets null, and no control is supplied for it.
                default:
                    return null;
            }
        }
    }
}
