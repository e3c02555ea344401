/*
 * Dialog whose content comes entirely from its markup; it has no view model.
 */
using System.Windows;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.Core;

namespace PriveLix.VS
{
    public partial class LegalNoticesView : DialogWindow
    {
        public LegalNoticesView()
        {
            this.InitializeComponent();
        }
    }
}
