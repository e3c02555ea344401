using System.Windows.Forms;

namespace PriveLix.Core
{
    /// <summary>
    /// Shows the error messages of the internal merge and the repository configurator as message
    /// boxes owned by the given window.
    /// </summary>
    public class MessageBoxExecutor : IMessageBoxExecutor
    {
        private readonly IWin32Window owner;

        public MessageBoxExecutor(IWin32Window owner)
        {
            this.owner = owner;
        }

        public void ShowError(string text)
        {
            MessageBox.Show(this.owner, text, Constants.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
