/*
 * Supplies the get-solution wizard's fixed texts and icon and builds its pages, handing each page
 * this view model so that they all share one content view model.
 */
namespace PriveLix.VS
{
    internal class GetSolutionWizardViewModel : ContentWizardViewModel<Interface.IGetSolutionContentViewModel>
    {
        public GetSolutionWizardViewModel(Interface.IGetSolutionContentViewModel contentViewModel)
            : base(contentViewModel)
        {
        }

        public override string Title
        {
            get
            {
                return "Get Solution from Subversion";
            }
        }

        public override string ResultTitle
        {
            get
            {
                return "Get solution completed successfully";
            }
        }

        public override string ConfirmationLabelText
        {
            get
            {
                return "You are about to get solution using the following options:";
            }
        }

        public override string ConfirmationDescription
        {
            get
            {
                return "To proceed with getting the solution, click Finish.";
            }
        }

        public override Microsoft.VisualStudio.Imaging.Interop.ImageMoniker Image
        {
            get
            {
                // A built-in Visual Studio image moniker used as the wizard's icon.
                return Microsoft.VisualStudio.Imaging.KnownMonikers.CloneToDesktop;
            }
        }

        /// <summary>
        /// The array order is the order the pages are built in: repository URL, working-copy
        /// location, working-copy settings, then confirmation and result. Each page receives this
        /// instance, and the location and settings pages reach ContentViewModel through it.
        /// </summary>
        protected override WizardPage[] ConstructContent()
        {
            return new WizardPage[]
                {
                    new GetSolutionRepositoryURLPage(this),
                    new GetSolutionWcLocationPage(this),
                    new GetSolutionWcSettingsPage(this),
                    new WizardConfirmationPage(this),
                    new WizardResultPage(this)
                };
        }
    }
}
