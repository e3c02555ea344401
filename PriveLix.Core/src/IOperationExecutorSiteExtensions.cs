using System.Threading;
using System.Threading.Tasks;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public static class IOperationExecutorSiteExtensions
    {
        public static async Task ShowErrorMessageBoxAsync(this IOperationExecutorSite site, string text)
        {
            IUIFactory uiFactory = await site.GetUIFactoryAsync(CancellationToken.None);

            // To be able to call function ShowMessageBox need to switch to the main thread.
            await site.ThreadHelper.JTF.SwitchToMainThreadAsync();

            uiFactory.ShowMessageBox(text, MessageBoxConstants.Image.Error, MessageBoxConstants.Button.OK, MessageBoxConstants.Result.None);
        }
    }}
