using System.Windows.Forms;


namespace PriveLix.Core
{
    internal interface ISwitchDialog : ICommandDialog
    {
        /// <summary>
        /// Gets or sets the selected URL.
        /// </summary>
        /// <value>The URL.</value>
        string SelectedURL { get; set; }

        /// <summary>
        /// Sets the path to the working copy.
        /// </summary>
        /// <param name="path">The path.</param>
        void SetWorkingCopyPath(string path);

        /// <summary>
        /// Shows the changed WC warning.
        /// </summary>
        /// <param name="show">Specifies whether to show warning or not.</param>
        void ShowChangedWCWarning(bool show);

        /// <summary>
        /// Selects the URL.
        /// </summary>
        void SelectURL();

        event MethodInvoker URLChanged;
        event MethodInvoker BrowseClicked;
    }
}
