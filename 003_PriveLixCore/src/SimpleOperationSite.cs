using System;
using PriveLix.VS.Interface;
using System.Windows.Forms;

namespace PriveLix.Core
{
    public class SimpleOperationSite : IOperationExecutorSite
    {
        private readonly IWin32Window parentWindow;

        private SimpleOperationSite(IWin32Window parentWindow, IOutputWindow outputWindow)
        {
            OutputWindow = outputWindow;
            this.parentWindow = parentWindow;
        }

        #region IOperationExecutorSite Members

        public IOutputWindow OutputWindow
        {
            get; private set;
        }

        public void ShowErrorMessageBox(string message)
        {
            MessageBox.Show(parentWindow, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void SetProgress(int lineNumber, string lineText)
        {
        }

        #endregion



        public static void Execute(Action<IOperationExecutorSite> action, IWin32Window parent, IOutputWindow outputWindow)
        {
            SimpleOperationSite site = new SimpleOperationSite(parent, outputWindow);

            try
            {
                action(site);
            }
            catch (Exception ex)
            {
                site.ShowErrorMessageBox(ex.Message);
            }

        }

    }
}
